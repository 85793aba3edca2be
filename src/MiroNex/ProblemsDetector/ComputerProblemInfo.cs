/*
 * Watches whether one server keeps pushing monitoring data and raises a "computer not responding"
 * problem when it stops. CheckStatus reads the total monitoring info. If the server is missing, it
 * times the absence from _lastEmptyDateTime and raises after Delay. If the server is present, it
 * releases the error once a newer update arrives, or raises when the latest update is older than
 * Delay. In both cases control then passes to the owning ServerProblemInfo. Delay is also the base
 * for the camera and archive delays.
 */
using System;
using System.Linq;
using MiroNex.Common;
using MiroNex.Settings;
using MiroNex.WebJson;

namespace MiroNex.ProblemsDetector
{
    internal class ComputerProblemInfo : ProblemInfo
    {
        private readonly IMonitoringStructureProvider _monitoringStructureProvider;
        private readonly IProblemsProvider _problemsProvider;
        private readonly ITotalMonitoringInfoProvider _totalMonitoringInfoProvider;
        /// <summary>
        /// DateTime.MaxValue means the server has not yet been seen missing. The first absent check
        /// stamps the current time here.
        /// </summary>
        private DateTime _lastEmptyDateTime = DateTime.MaxValue;
        public Guid ServerId { get; }
        public ServerProblemInfo Server { get; }

        /// <summary>
        /// A server counts as late only after staying silent for its longest push period plus a 500
        /// ms margin.
        /// </summary>
        public static readonly int Delay = MonitoringGlobals.MaxAgentPushPeriodMs + 500;

        public ComputerProblemInfo(
            ServerProblemInfo server, 
            Guid serverId, 
            IMonitoringStructureProvider monitoringStructureProvider,
            IProblemsProvider problemsProvider, 
            ITotalMonitoringInfoProvider totalMonitoringInfoProvider)
        {
            Server = server;
            ServerId = serverId;
            _monitoringStructureProvider = monitoringStructureProvider;
            _problemsProvider = problemsProvider;
            _totalMonitoringInfoProvider = totalMonitoringInfoProvider;
        }

        public void CheckStatus()
        {
            var totalMonitoringInfo = _totalMonitoringInfoProvider.GetTotalMonitoringInfo();

            // All is also true for an empty Servers list, so an empty report counts as an unknown
            // status.
            if (totalMonitoringInfo.Servers.All(a => a.ServerId != ServerId)) //unknown status
            {
                var elapsedTimeLastErrorMilliseconds = _lastEmptyDateTime.GetMillisecondsTo(DateTime.Now);
                // On the first absent call the stamp is still MaxValue, so that call only logs and
                // then stamps. Later absent calls raise once more than Delay has passed since that
                // first stamp. For example, with a Delay of 10500 ms, a call 11 s after the stamp
                // raises.
                if (_lastEmptyDateTime != DateTime.MaxValue && elapsedTimeLastErrorMilliseconds > Delay)
                {
                    if (!IsErrorStatus)
                        GenerateMonitoringError();
                }
                else
                {
                    MonitoringLogger.ProblemsLogger.Info($"UNKNOWN MONITORING STATUS: {ServerId}");
                }

                // The stamp is written only once, so elapsed time is measured from the first
                // missing observation, not the latest.
                if (_lastEmptyDateTime == DateTime.MaxValue) _lastEmptyDateTime = DateTime.Now;
            }
            else
            {
                //reset because GOT information from server
                Init();

                // First cannot fail here, because this branch runs only when some entry has this
                // ServerId.
                var serverUpdateTime = totalMonitoringInfo.Servers.First(a => a.ServerId == ServerId).LocalTime;
                var currentTime = DateTime.Now;

                var elapsedTimeServerMilliseconds = serverUpdateTime.GetMillisecondsTo(currentTime);

                // The error is released only by an update that is newer than the moment the error
                // status was last changed. A stale report, for example an update stamped before
                // the error was raised, keeps the error.
                if (IsErrorStatus && LastUpdatedStatusLocalTime < serverUpdateTime)
                {
                    MonitoringLogger.ProblemsLogger.Info($"Release COMPUTER Error : {ServerId}");
                    UpdateErrorStatus(false);
                }
                else if (elapsedTimeServerMilliseconds > Delay && !IsErrorStatus)
                    GenerateMonitoringError();
            }

            // This runs after both branches, so server-level checks follow every status check.
            CheckServerProblems();
        }

        private void GenerateMonitoringError()
        {
            var totalMonitoringInfo = _totalMonitoringInfoProvider.GetTotalMonitoringInfo();
            var serverInfo = totalMonitoringInfo.Servers.FirstOrDefault(a => a.ServerId == ServerId);
            if (serverInfo != null)
            {
                // The saved report drops its computer and server details, so stale data from
                // before the outage is no longer presented as current.
                serverInfo.ComputerInfo = null;
                serverInfo.ServerInfo = null;
                _totalMonitoringInfoProvider.SaveServerMonitoringInfo(serverInfo);
            }
            UpdateErrorStatus(true);

            var serverName = _monitoringStructureProvider.GetServerNameById(ServerId);
            var serverIp = _monitoringStructureProvider.GetServerIpById(ServerId);
            MonitoringLogger.ProblemsLogger.Info($"Generate COMPUTER Error \n\tServerId = {ServerId}, \n\tserverName = {serverName}, \n\tserverIp = {serverIp}");

            // Template arguments in order: {0} is the server name and {1} is its IP.
            var @params = new object[] { serverName, serverIp };


            var problem = new Problem(ProblemIdentifiers.ComputerNotResponsingId, @params, ServerId, DateTime.UtcNow, Guid.NewGuid(), Guid.Empty);
            _problemsProvider.SaveProblem(problem);
        }

        private void CheckServerProblems()
        {
            // The ServerProblemInfo given at construction receives this object and can read its
            // current error state.
            Server.CheckServerProblems(this);
        }
    }
}
