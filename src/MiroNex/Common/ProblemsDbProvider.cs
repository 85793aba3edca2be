/*
 * Stores detected problems in the SQLite database and reads them back with filters. SaveProblem
 * first passes the problem to the email sender, then inserts it through a short-lived context.
 * GetFilteredProblems builds one query from whichever filter fields are set and returns the newest
 * matches.
 */
using MiroNex.ProblemsDetector;
using MiroNex.Settings;
using MiroNex.WebJson;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MiroNex.Common
{
	public class ProblemsDbProvider: IProblemsProvider
	{
		public ProblemsDbProvider(ISettingsProvider settingsProvider,
			IMonitoringStructureProvider monitoringStructureProvider)
		{
			_notificationSender = new EmailNotificationSender(settingsProvider, monitoringStructureProvider);

			using (var dbContext = new ProblemsDbContext())
			{
				// Creates the database if it is absent, then applies migrations, before any save
				// or query runs.
				dbContext.Database.EnsureCreated();
				dbContext.Database.Migrate();
			}
		}

		public void SaveProblem(Problem problem)
		{ 
			// A failed email is only logged, so the problem is still saved below.
			try
			{
				_notificationSender.SendNotification(problem);
			}
			catch (Exception e)
			{
				MonitoringLogger.ErrorLogger.Error(e, "Failed to send email.");
			}

			// Serializes inserts made through this instance; reads take no lock.
			lock (_locker)
			{
				using (var dbContext = new ProblemsDbContext())
				{
					dbContext.Problems.Add(problem);
					dbContext.SaveChanges();
				}
			}		
		}

		public async Task<List<Problem>> GetFilteredProblems(ProblemFilterInfo problemFilter)
		{
			// Each filter applies only when set: a zero Day skips the date limit and a LastIndex
			// of zero or less skips paging. Filters that are set combine with AND.
			bool filterServerExist = problemFilter.Servers != null && problemFilter.Servers.Count > 0;
			bool filterCamerasExist = problemFilter.Cameras != null && problemFilter.Cameras.Count > 0;
			bool filterProblemExist = !String.IsNullOrEmpty(problemFilter.ProblemId);
			bool filterTimeExist = problemFilter.Day != 0;
			bool filterIndexExist = problemFilter.LastIndex > 0;

			DateTime maxTimeUtc = DateTime.MaxValue;

			// Local midnight after the chosen day, converted to UTC, so the query keeps problems
			// up to the end of that local day.
			if (filterTimeExist)
				maxTimeUtc = new DateTime(problemFilter.Year, problemFilter.Month, problemFilter.Day, 0, 0, 0).AddDays(1).ToUniversalTime();

			using (var db = new ProblemsDbContext())
			{
				IQueryable<Problem> query = db.Problems.AsQueryable();


				if (filterTimeExist)
					query = query.Where(problem => problem.TimeUtc < maxTimeUtc);

				if (filterProblemExist)
				{
					// Guid.Parse throws FormatException on a malformed id, which fails the whole
					// request.
					var problemId = Guid.Parse(problemFilter.ProblemId);
					query = query.Where(problem => problemId == problem.ProblemId);
				}

				if (filterIndexExist)
					query = query.Where(problem => problem.AutoIncId < problemFilter.LastIndex);

				if (filterServerExist)
				{
					var serversIds = problemFilter.Servers.ConvertAll(Guid.Parse);
					query = query.Where(problem => serversIds.Contains(problem.ServerId));
				}

				if (filterCamerasExist)
				{
					var camerasIds = problemFilter.Cameras.ConvertAll(Guid.Parse);
					query = query.Where(problem => camerasIds.Contains(problem.CameraId));
				}

				// Newest first, with equal times ordered by AutoIncId, and at most Count rows.
				query = query.OrderByDescending(x => x.TimeUtc).ThenByDescending(x => x.AutoIncId).Take(problemFilter.Count);

				return await query.ToListAsync();
			}
		}

		readonly INotificationSender _notificationSender;
		readonly object _locker = new object();
	}
}
