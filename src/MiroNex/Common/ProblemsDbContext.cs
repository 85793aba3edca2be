/*
 * Entity Framework Core context over the Problems table, stored in the SQLite file at
 * MonitoringGlobals.DbFile.
 */
using MiroNex.ProblemsDetector;
using Microsoft.EntityFrameworkCore;

namespace MiroNex.Common
{
	public class ProblemsDbContext : DbContext
	{
		public DbSet<Problem> Problems { get; set; }
		/// <summary>
		/// Runs on every construction, so each short-lived context created by ProblemsDbProvider
		/// opens the same file.
		/// </summary>
		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
			=> optionsBuilder.UseSqlite($"Filename={MonitoringGlobals.DbFile}");

		// The description arguments are kept as JSON text.
		protected override void OnModelCreating(ModelBuilder modelBuilder)
			=> modelBuilder.Entity<Problem>().Property(problem => problem.NotLocalizedArgs).HasConversion(
				args => JsonConverter.SerializeObject(args), text => JsonConverter.DeserializeObject<object[]>(text));
	}
}
