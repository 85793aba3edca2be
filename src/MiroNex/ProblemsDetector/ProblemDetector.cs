/*
 * Runs an endless polling loop that checks every monitored server for problems, pausing one second
 * between checks. At construction it builds one ComputerProblemInfo per known server, each
 * wrapping a ServerProblemInfo with that server's camera trackers; servers that appear later get
 * an entry on their first pass. Each check runs on a freshly started long-running task whose
 * exceptions are logged and swallowed, so one failure does not stop the loop. The _problemInfos
 * list keeps each server's status and timestamps between cycles, and because every cycle is
 * awaited before the delay, cycles never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiroNex.Common;
using MiroNex.Settings;

namespace MiroNex.ProblemsDetector
{
    class ProblemDetector
   {
      private readonly IMonitoringStructureProvider _monitoringStructureProvider;
      private readonly IProblemsProvider _problemsProvider;
      private readonly ITotalMonitoringInfoProvider _totalMonitoringInfoProvider;
      /// <summary>
      /// This is the pause after a check finishes, so the real period is the check time plus 1000
      /// ms.
      /// </summary>
      private readonly int _cycleTimeInMilliseconds = 1000;
      /// <summary>
      /// Holds at most one entry per server id, because entries are added only after a lookup by
      /// ServerId finds none.
      /// </summary>
      private readonly List<ComputerProblemInfo> _problemInfos = new List<ComputerProblemInfo>();

      public ProblemDetector(IMonitoringStructureProvider monitoringStructureProvider, IProblemsProvider problemsProvider, 
                              ITotalMonitoringInfoProvider totalMonitoringInfoProvider)
      {
         _monitoringStructureProvider = monitoringStructureProvider;
         _problemsProvider = problemsProvider;
         _totalMonitoringInfoProvider = totalMonitoringInfoProvider;
         InitSystemProblemInfo();
      }

      private void InitSystemProblemInfo()
      {
         var serverIds = _monitoringStructureProvider.Servers;
         foreach (var serverId in serverIds)
         {
            var problemInfo = GetProblemInfo(serverId);
            _problemInfos.Add(problemInfo);
         }
      }

      /// <summary>
      /// The loop has no exit, and CheckProblemsAsync catches every exception, so the returned task
      /// never completes.
      /// </summary>
      public async Task StartChecking()
      {
         while (true)
         {
            await CheckProblemsAsync().ConfigureAwait(false);
            await Task.Delay(_cycleTimeInMilliseconds).ConfigureAwait(false);
         }
      }

      private Task CheckProblemsAsync()
      {
         // The task is created cold, so the Start call below is required, or awaiting it would
         // never finish; LongRunning asks the scheduler for a dedicated thread.
         var task = new Task(() =>
         {
            try
            {
               CheckMonitoringProblems();
            }
            catch (Exception e)
            {
               MonitoringLogger.ErrorLogger.Error(e, "Unforeseen error when receiving server data.");
            }
            
         }, TaskCreationOptions.LongRunning);
      
         task.Start();

         return task;
      }

      private void CheckMonitoringProblems()
      {
         var serverIds = _monitoringStructureProvider.Servers;
         foreach (var serverId in serverIds)
         {
            // Entries for servers no longer listed remain in _problemInfos but are simply not
            // checked.
            var problemInfo = _problemInfos.FirstOrDefault(a => a.ServerId == serverId);

            if (problemInfo == null)
            {
               problemInfo = GetProblemInfo(serverId);
               _problemInfos.Add(problemInfo);
            }
            
            problemInfo.CheckStatus();
         }
      }

      /// <summary>
      /// The camera list is captured once here; cameras added later are picked up by
      /// ServerProblemInfo during its checks.
      /// </summary>
      private ComputerProblemInfo GetProblemInfo(Guid serverId)
      {
         var cameraIds = _monitoringStructureProvider.GetCamerasByServerId(serverId);
         var cameraInfos = cameraIds.Select(a => new CameraProblemInfo(a, _monitoringStructureProvider, _problemsProvider)).ToList();

         var serverInfo = new ServerProblemInfo(cameraInfos, serverId, _monitoringStructureProvider, _problemsProvider, _totalMonitoringInfoProvider);

         return new ComputerProblemInfo(serverInfo, serverId, _monitoringStructureProvider, _problemsProvider, _totalMonitoringInfoProvider);
      }
   }
}
