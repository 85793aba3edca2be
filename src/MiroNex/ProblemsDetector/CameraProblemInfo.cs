/*
 * Tracks the error state of one camera on a server, raising or releasing a camera problem from the
 * status string in the server's monitoring report. A status other than "Wait" or "Ok" is an error.
 * It is raised only once per episode, only when the server's status time is older than Delay, and
 * only while the server itself is not in error. A later "Ok" releases it. GenerateCameraError
 * picks the problem identifier from the status text and saves the Problem.
 */
using System;
using System.Linq;
using MiroNex.Common;
using MiroNex.Settings;
using MiroNex.WebJson;

namespace MiroNex.ProblemsDetector
{
    internal class CameraProblemInfo : ProblemInfo
    {
        private readonly IMonitoringStructureProvider _monitoringStructureProvider;
        private readonly IProblemsProvider _problemsProvider;
        public Guid CameraId { get; }

        /// <summary>
        /// 3000 ms above ComputerProblemInfo.Delay, the same margin used for archive errors.
        /// </summary>
        public readonly int Delay = ComputerProblemInfo.Delay + 3000;

        public CameraProblemInfo(Guid cameraId, IMonitoringStructureProvider monitoringStructureProvider, IProblemsProvider problemsProvider)
        {
            CameraId = cameraId;
            _monitoringStructureProvider = monitoringStructureProvider;
            _problemsProvider = problemsProvider;
        }

        public void CheckCameraProblems(ServerProblemInfo serverProblemInfo,
            ServerMonitoringInfo actualMonitoringInfo)
        {
            var serverId = serverProblemInfo.ServerId;

            // Only the first report entry with this camera's id is used.
            var cameraInfo = actualMonitoringInfo.Cameras.FirstOrDefault(a => a.Id == CameraId);
            // In these cases the stored state is left alone: nothing is raised and nothing is
            // released.
            if (cameraInfo == null || cameraInfo.Status == null || cameraInfo.Status == "Wait") //информации о камере нет, по таймауту генерится
                return;

            // Any status other than "Ok" that reaches this point is an error, for example
            // "ErrorSound".
            var isErrorCameraStatus =
                cameraInfo.Status != "Wait" && cameraInfo.Status != "Ok";

            if (isErrorCameraStatus)
            {
                // The timing rules match ArchiveProblemInfo. A never-set time (DateTime.MaxValue)
                // or a server already in error blocks raising.
                var elapsedTimeLastErrorMilliseconds = serverProblemInfo.LastUpdatedStatusLocalTime.GetMillisecondsTo(DateTime.Now);
                var isTimeCorrect = serverProblemInfo.LastUpdatedStatusLocalTime != DateTime.MaxValue;
                var isErrorTimeToLarge = (isTimeCorrect && elapsedTimeLastErrorMilliseconds > Delay && serverProblemInfo.IsErrorStatus == false);
                //first error
                if (!IsErrorStatus && isErrorTimeToLarge)
                    GenerateCameraError(serverId, cameraInfo.Status);

            }
            else
            {
                //если была ошибка в прошлый раз
                if (IsErrorStatus)
                {
                    // Only an "Ok" status reaches this branch, so it is the only status that
                    // releases a camera error.
                    MonitoringLogger.ProblemsLogger.Info($"Release CAMERA error: {CameraId}");

                    UpdateErrorStatus(false);

                }
            }
        }

        private void GenerateCameraError(Guid serverId, string cameraErrorStatus)
        {
            var cameraName = _monitoringStructureProvider.GetCameraNameById(CameraId);
            var cameraIp = _monitoringStructureProvider.GetCameraIpById(CameraId);

            var serverName = _monitoringStructureProvider.GetServerNameById(serverId);

            MonitoringLogger.ProblemsLogger.Info($"Generate CAMERA Error \n\tCameraId = {CameraId}, \n\tcameraName = {cameraName}, \n\tcameraIp = {cameraIp}, \n\tserver = {serverName}");

            // The flag is set before saving, so later calls in the same episode do not raise a
            // second Problem.
            UpdateErrorStatus(true);

            // The order here (camera name, camera IP, server name) must match the {0}, {1}, {2}
            // placeholders that GetLocalizedDescription fills with string.Format.
            var @params = new object[] { cameraName, cameraIp, serverName };

            var errorId = Guid.Empty;
            // "ErrorAlt" selects the alternate-video problem and "ErrorSound" the sound problem.
            // Any other error status, for example "Error", falls back to the main-video problem.
            switch (cameraErrorStatus)
            {
                case "ErrorAlt":
                    errorId = ProblemIdentifiers.AltVideoErrorId;
                    break;
                case "ErrorSound":
                    errorId = ProblemIdentifiers.SoundErrorId;
                    break;
                default:
                    errorId = ProblemIdentifiers.MainVideoErrorId;
                    break;
            }
            
            // The camera id is stored with the problem, unlike server-level problems, which store
            // Guid.Empty.
            var problem = new Problem(errorId, @params, serverId, DateTime.UtcNow, Guid.NewGuid(), CameraId);
            _problemsProvider.SaveProblem(problem);
        }
    }
}
