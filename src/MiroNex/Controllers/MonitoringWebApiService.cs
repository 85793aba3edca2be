/*
 * Serves the monitoring web API by passing each call on to one of five injected providers:
 * authentication, monitoring structure, settings, aggregated monitoring info and problems. The
 * service holds no state of its own beyond those provider references, and most methods are
 * one-line pass-throughs. The problem query deserializes a JSON filter, fetches the matching
 * problems and localizes each one. It then adds the server name and a local-time display string to
 * each problem and returns the list newest index first.
 */
using MiroNex.WebJson;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using MiroNex.Settings;
using MiroNex.Common;
using System.Collections.Generic;

namespace MiroNex.Controllers
{
    class MonitoringWebApiService : IMonitoringWebApiService
    {
      private readonly IMonitoringStructureProvider _monitoringStructureProvider;
      private readonly IProblemsProvider _problemsProvider;
      private readonly ISettingsProvider _settingsProvider;
      private readonly ITotalMonitoringInfoProvider _totalMonitoringInfoProvider;
      private readonly IAuthProvider _authProvider;

        public MonitoringWebApiService(IMonitoringStructureProvider monitoringStructureProvider, IProblemsProvider problemsProvider, ISettingsProvider settingsProvider, 
                                        ITotalMonitoringInfoProvider totalMonitoringInfoProvider, IAuthProvider authProvider)
        {
            _settingsProvider = settingsProvider;
            _totalMonitoringInfoProvider = totalMonitoringInfoProvider;
            _authProvider = authProvider;
            _monitoringStructureProvider = monitoringStructureProvider;
            _problemsProvider = problemsProvider;
        }

        /// <summary>
        /// Returns the provider's answer unchanged; debugInfo is passed straight through to the
        /// existence check.
        /// </summary>
        public bool CheckAuthInfo(string login, string pass, string debugInfo)
        {
          if(!_authProvider.IsUserExists(login, pass, debugInfo))
            return false;

            return true;
        }

        public void DetachServer(Guid serverId)
        {
            _monitoringStructureProvider.DetachServer(serverId);
        }

        public void ChangeLanguage(string newLanguage)
        {
            _settingsProvider.SetLanguage(newLanguage);
        }

        public string GetLanguage()
        {
            return _settingsProvider.GetLanguage();
        }

        public void SaveMonitoringInfo(WorkstationInfo monitoringInfo)
        {
            _totalMonitoringInfoProvider.SaveServerMonitoringInfo(monitoringInfo);
        }

        public TotalMonitoringInfo GetAllInfo()
        {
            return _totalMonitoringInfoProvider.GetTotalMonitoringInfo();
        }

        public void SaveMonitoringServers(MonitoringStructureInfo monitoringStructureInfo)
        {
            _monitoringStructureProvider.SaveMonitoringServers(monitoringStructureInfo);
        }

        public EmailSettings GetEmailSettings()
        {
            return _settingsProvider.GetEmailSettings();
        }

        public void SetEmailSettings(EmailSettings emailSettings)
        {
            _settingsProvider.SetEmailSettings(emailSettings);
        }

        public void SetAuth(string newLogin, string newPass)
        {
            _authProvider.SaveAuthInfo(newLogin, newPass);
        }

        /// <summary>
        /// Builds browser-ready problem rows by combining the problems provider, which supplies
        /// data and localized text, with the structure provider, which supplies server names.
        /// </summary>
        public async Task<List<BrowserProblems>> GetWithFilterBrowserProblemsAsync(string jsonData)
        {
            // The one filter object carries both the query criteria handed to the problems
            // provider and the locale used for the descriptions below.
            var filter = JsonConvert.DeserializeObject<ProblemFilterInfo>(jsonData);
            var problems = await _problemsProvider.GetFilteredProblems(filter);
            // This ascending sort only sets the order in which rows are built, because the final
            // order is set again after the loop.
            problems = problems.OrderBy(o => o.TimeUtc).ToList();
            var allBrowserNotification = new List<BrowserProblems>();

            foreach (var problem in problems)
            {
                // A tab character is appended to every localized description.
                var description = problem.GetLocalizedDescription(filter.LanguageLocale) + "\t";
                var servername = _monitoringStructureProvider.GetServerNameById(problem.ServerId);

                // The display time is converted from UTC to this machine's local time as
                // day.month.year and 24-hour time with seconds, while the raw TimeUtc is kept for
                // sorting.
                allBrowserNotification.Add(new BrowserProblems(problem.Id, description, problem.TimeUtc.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss"),  servername, problem.AutoIncId, problem.TimeUtc)); 
            }

            // The final order is by Index, highest first, and by UTC time, newest first, among
            // rows with equal Index.
            allBrowserNotification = allBrowserNotification.OrderByDescending(o => o.Index).ThenByDescending(o => o.TimeUtc).ToList();

            return allBrowserNotification;
        }
   }
}
