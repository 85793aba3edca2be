/*
 * Tracks one server's error state and passes each check on to its camera trackers and five archive
 * checkers. CheckServerProblems looks up the latest aggregated info for the server; if none has
 * arrived yet, it only logs. If the workstation exists but has no ServerInfo, it may raise a
 * server-not-responding problem once the computer's status is older than Delay. Otherwise it
 * clears any server error and runs the camera checks, then the archive checks, against that
 * ServerInfo. The ComputerProblemInfo passed in supplies the timestamp and error flag for the
 * not-responding decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiroNex.Common;
using MiroNex.Settings;
using MiroNex.WebJson;

namespace MiroNex.ProblemsDetector
{
    class ServerProblemInfo : ProblemInfo
    {
        private readonly IMonitoringStructureProvider _monitoringStructureProvider;
        private readonly IProblemsProvider _problemsProvider;
        private readonly ITotalMonitoringInfoProvider _totalMonitoringInfoProvider;
        /// <summary>
        /// This is twice the longest agent push period, so a server is reported only after missing
        /// about two pushes; a 5000 ms period, for example, would give 10000 ms.
        /// </summary>
        public readonly int Delay = MonitoringGlobals.MaxAgentPushPeriodMs * 2;

        public Guid ServerId { get; }
        public List<CameraProblemInfo> Cameras { get; }
        public List<ArchiveProblemInfo> ArchiveProblemInfos { get; }

        public ServerProblemInfo(List<CameraProblemInfo> cameras, Guid serverId, IMonitoringStructureProvider monitoringStructureProvider,
                                 IProblemsProvider problemsProvider, ITotalMonitoringInfoProvider totalMonitoringInfoProvider)
        {
            _monitoringStructureProvider = monitoringStructureProvider;
            _problemsProvider = problemsProvider;
            _totalMonitoringInfoProvider = totalMonitoringInfoProvider;
            Cameras = cameras;
            ServerId = serverId;
            // Creates one checker per archive problem type once and reuses it on every check, so
            // each checker keeps its own status between cycles.
            ArchiveProblemInfos = new List<ArchiveProblemInfo>()
            {
               new ArchiveProblemInfo(ArchiveProblemInfoType.ErrorAllDrives, monitoringStructureProvider, _problemsProvider),
               new ArchiveProblemInfo(ArchiveProblemInfoType.ErrorDb, monitoringStructureProvider, _problemsProvider),
               new ArchiveProblemInfo(ArchiveProblemInfoType.ErrorFrameSaving, monitoringStructureProvider, _problemsProvider),
               new ArchiveProblemInfo(ArchiveProblemInfoType.ErrorFramesShrinked, monitoringStructureProvider, _problemsProvider),
               new ArchiveProblemInfo(ArchiveProblemInfoType.BadSmartStatus, monitoringStructureProvider, _problemsProvider)
            };
        }

        public void CheckServerProblems(ComputerProblemInfo computerProblemInfo)
        {
            var totalMonitoringInfo = _totalMonitoringInfoProvider.GetTotalMonitoringInfo();
            var currentWorkstation = totalMonitoringInfo.Servers.FirstOrDefault(a => a.ServerId == computerProblemInfo.ServerId);

            if (currentWorkstation == null)
            {
               MonitoringLogger.ProblemsLogger.Info($"UNKNOWN SERVER STATUS: {ServerId}");
               return; //Подождем когда первый раз с компа данные придут
            }

            if (currentWorkstation.ServerInfo == null)
            {
               // Elapsed time is measured from the computer's last status change, not from this
               // server's.
               var milliseconds = computerProblemInfo.LastUpdatedStatusLocalTime.GetMillisecondsTo(DateTime.Now);
               // MaxValue is the constructor's sentinel, so this stays false until the computer's
               // status has been set by Init or UpdateErrorStatus.
               var isStatusChanged = computerProblemInfo.LastUpdatedStatusLocalTime != DateTime.MaxValue;
               // No new error is raised while this server or its computer is already in error, so
               // a problem is saved once per outage rather than on every cycle.
               var isComputerOk = !IsErrorStatus && !computerProblemInfo.IsErrorStatus;
               if (isComputerOk && isStatusChanged && milliseconds > Delay)
                  GenerateServerError(currentWorkstation, ProblemIdentifiers.ServerNotResponsingId);
               // Returns early because the camera and archive checks need ServerInfo.
               return;
            }

            // The first call with data stamps the time; later calls leave it unchanged.
            Init();

            // Recovery happens as soon as ServerInfo arrives again and is only logged; no problem
            // record is saved for the release.
            if (IsErrorStatus)
            {
               MonitoringLogger.ProblemsLogger.Info($"Release SERVER Error : {currentWorkstation.ServerId}");
               UpdateErrorStatus(false);
            }

            CheckCameraProblems(this, currentWorkstation.ServerInfo);
            CheckArchiveServerProblems(currentWorkstation.ServerInfo);
        }

        private void GenerateServerError(WorkstationInfo currentWorkstation, Guid problemId)
        {
           var serverName = _monitoringStructureProvider.GetServerNameById(currentWorkstation.ServerId);
           var serverIp = _monitoringStructureProvider.GetServerIpById(currentWorkstation.ServerId);
           MonitoringLogger.ProblemsLogger.Info($"Generate SERVER Error \n\tServerId = {currentWorkstation.ServerId}, \n\tserverName = {serverName}, \n\tserverIp = {serverIp}");
           // The error flag is set before the problem is built and saved, and that flag is what
           // stops the next cycle from raising the same problem again.
           UpdateErrorStatus(true);
           // The server name and IP are passed as the problem's argument array, stamped with the
           // current UTC time and a new Guid.
           var problem = new Problem(problemId, new object[] { serverName, serverIp }, currentWorkstation.ServerId, DateTime.UtcNow, Guid.NewGuid(), Guid.Empty);
           _problemsProvider.SaveProblem(problem);
        }

        private void CheckArchiveServerProblems(ServerMonitoringInfo monitoringInfo)
        {
            foreach (var info in ArchiveProblemInfos)
                info.CheckArchiveProblems(this, monitoringInfo);
        }

        private void CheckCameraProblems(ServerProblemInfo serverProblemInfo, ServerMonitoringInfo monitoringInfo)
        {
           // Camera ids are re-read on every check, so cameras added after construction get a
           // tracker; trackers for removed cameras stay in Cameras but are skipped.
           var cameraIds = _monitoringStructureProvider.GetCamerasByServerId(serverProblemInfo.ServerId);
           foreach (var cameraId in cameraIds)
           {
               var cameraProblemInfo = serverProblemInfo.Cameras.FirstOrDefault(a => a.CameraId == cameraId);
            
               if (cameraProblemInfo == null)
               {
                  cameraProblemInfo = new CameraProblemInfo(cameraId, _monitoringStructureProvider, _problemsProvider);
                  Cameras.Add(cameraProblemInfo);
               }

               cameraProblemInfo.CheckCameraProblems(this, monitoringInfo);
           }
        }
    }
}
