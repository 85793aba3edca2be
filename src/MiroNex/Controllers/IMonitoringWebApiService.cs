/*
 * Service contract in the controllers namespace covering login checks, server detaching, language,
 * monitoring reports and their aggregate, server structure, email settings, credentials and
 * filtered problems.
 */
using MiroNex.Settings;
using MiroNex.WebJson;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiroNex.Controllers
{
	public interface IMonitoringWebApiService
	{
		bool CheckAuthInfo(string login, string pass, string debugInfo);

		void DetachServer(Guid serverId);

		void ChangeLanguage(string newLanguage);

		string GetLanguage();

		void SaveMonitoringInfo(WorkstationInfo monitoringInfo);

		TotalMonitoringInfo GetAllInfo();

		void SaveMonitoringServers(MonitoringStructureInfo monitoringStructureInfo);

		EmailSettings GetEmailSettings();

		void SetEmailSettings(EmailSettings emailSettings);

		void SetAuth(string newLogin, string newPass);

		/// <summary>
		/// Takes the filter as raw JSON text rather than as a typed object.
		/// </summary>
		Task<List<BrowserProblems>> GetWithFilterBrowserProblemsAsync(string jsonData);
	}
}
