/*
 * Tracks one kind of archive error for one server and turns it into a saved Problem once the
 * server's own status has been stable long enough. CheckArchiveProblems releases a raised error
 * when the report carries no archive errors. Otherwise it waits until the server's last status
 * change is older than Delay and the server is not itself in error, then hands off to
 * CheckErrorType. CheckErrorType raises at most one problem until the next release. The error flag
 * and UpdateErrorStatus come from the ProblemInfo base.
 */
using System;
using MiroNex.Common;
using MiroNex.Settings;
using MiroNex.WebJson;

namespace MiroNex.ProblemsDetector
{
    internal class ArchiveProblemInfo : ProblemInfo
    {
        private readonly IMonitoringStructureProvider _monitoringStructureProvider;
        private readonly IProblemsProvider _problemsProvider;
        public ArchiveProblemInfoType Type { get; }

        /// <summary>
        /// Set 3000 ms above ComputerProblemInfo.Delay. For example, if that delay were 10500 ms,
        /// an archive error would need the server status to stay unchanged for more than 13500 ms.
        /// </summary>
        public readonly int Delay = ComputerProblemInfo.Delay + 3000;

        public ArchiveProblemInfo(
            ArchiveProblemInfoType type,
            IMonitoringStructureProvider monitoringStructureProvider,
            IProblemsProvider problemsProvider)
        {
            Type = type;
            _monitoringStructureProvider = monitoringStructureProvider;
            _problemsProvider = problemsProvider;
        }

        public void CheckArchiveProblems(ServerProblemInfo serverProblemInfo, ServerMonitoringInfo actualMonitoringInfo)
        {
            // A null Problems, a null ArchiveErrors or IsAny being false all count as "no archive
            // errors". Any of them releases a previously raised error.
            if (actualMonitoringInfo.Problems?.ArchiveErrors == null || !actualMonitoringInfo.Problems.ArchiveErrors.IsAny)
            {
                if (IsErrorStatus)
                {
                    MonitoringLogger.ProblemsLogger.Info($"Release ARCHIVE error: {serverProblemInfo.ServerId}, type: {Type}");
                    UpdateErrorStatus(false);
                }
                return;
            }

            var elapsedTimeLastErrorMilliseconds = serverProblemInfo.LastUpdatedStatusLocalTime
                    .GetMillisecondsTo(DateTime.Now);
            // DateTime.MaxValue marks a status time that was never set, so in that case no problem
            // is raised.
            var isTimeCorrect = serverProblemInfo.LastUpdatedStatusLocalTime != DateTime.MaxValue;
            var isErrorTimeToLarge = isTimeCorrect && elapsedTimeLastErrorMilliseconds > Delay &&
                                     serverProblemInfo.IsErrorStatus == false;
            if (isErrorTimeToLarge == false)
                return;

            CheckErrorType(serverProblemInfo.ServerId, Type, actualMonitoringInfo);
        }

        private void CheckErrorType(Guid serverId, ArchiveProblemInfoType type,
            ServerMonitoringInfo monitoringInfo)
        {
            // This returns early while the error is already raised or while this type's flag is
            // not set. Each error episode therefore yields a single Problem.
            var isNewErrorStatusArchive = ArchiveProblemInfoTypeHelper.IsTypeErrorInList(type, monitoringInfo.Problems.ArchiveErrors);
            if (IsErrorStatus || Type != type || !isNewErrorStatusArchive)
                return;

            var serverName = _monitoringStructureProvider.GetServerNameById(serverId);
            var serverIp = _monitoringStructureProvider.GetServerIpById(serverId);

            MonitoringLogger.ProblemsLogger.Info($"Generate ARCHIVE error \n\tserverId = {serverId}, \n\ttype = {type}, \n\tserverName = {serverName}, \n\tserverIp = {serverIp}");

            // The description template for archive problems gets one argument, the server name.
            var @params = new object[] { _monitoringStructureProvider.GetServerNameById(serverId) };

            var errorId = ArchiveProblemInfoTypeHelper.GetErrorId(type);
            // Guid.Empty fills the camera slot because archive problems belong to the server, not
            // to a camera.
            var problem = new Problem(errorId, @params, serverId, DateTime.UtcNow, Guid.NewGuid(), Guid.Empty);
            _problemsProvider.SaveProblem(problem);

            UpdateErrorStatus(true);
        }
    }
}
