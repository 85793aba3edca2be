/*
 * Keeps the latest status reported by each monitored server in memory, keyed by server Guid, and
 * hands out a list of all of them. The constructor seeds one entry per configured server through
 * the same save path that later reports use. Each save and each read first drops entries for
 * servers the structure provider no longer lists. Both run under one shared lock.
 */
using MiroNex.Settings;
using MiroNex.WebJson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroNex.Common
{
	public class TotalMonitoringInfoProvider : ITotalMonitoringInfoProvider
	{
		public TotalMonitoringInfoProvider(IMonitoringStructureProvider monitoringStructureProvider)
		{
			_monitoringStructureProvider = monitoringStructureProvider;
			var serversIds = _monitoringStructureProvider.Servers;

			foreach (var id in serversIds)
			{
				string name = _monitoringStructureProvider.GetServerNameById(id);	
				
				var cameras = new List<MonitoringCamera>();
				var allCamerasIds = _monitoringStructureProvider.GetCamerasByServerId(id);
				
				foreach (var cameraId in allCamerasIds)
				{
					var cameraName = _monitoringStructureProvider.GetCameraNameById(cameraId);	
					cameras.Add(new MonitoringCamera(cameraId, cameraName));
				}

				// Placeholder entry holding the server's name and cameras;
				// SaveServerMonitoringInfo then rebuilds its camera list and stamps LocalTime.
				var oneWorkstationInfo = new WorkstationInfo(cameras, null, id, name, string.Empty, DateTime.MaxValue, null);
				
				SaveServerMonitoringInfo(oneWorkstationInfo);
			}
		}
		
		public TotalMonitoringInfo GetTotalMonitoringInfo()
		{
			lock (_locker)
			{
				CheckRemovedServers();
				var workstationsInfo = _info.Select(workstationInfo => workstationInfo.Value).ToList();
				return new TotalMonitoringInfo(workstationsInfo);
			}
		}

		public void SaveServerMonitoringInfo(WorkstationInfo oneWorkstationInfo)
		{
			var currentServerIds = _monitoringStructureProvider.Servers;

			lock (_locker)
			{
				CheckRemovedServers();

				// Reports from servers that are not in the current structure are dropped silently.
				if (!currentServerIds.Contains(oneWorkstationInfo.ServerId))
					return;
	
				oneWorkstationInfo.LocalTime = DateTime.Now;
				
				var camerasInfo = new List<MonitoringCamera>();
				var camerasIds = _monitoringStructureProvider.GetCamerasByServerId(oneWorkstationInfo.ServerId);

				foreach (var cameraId in camerasIds)
				{
					var cameraName = _monitoringStructureProvider.GetCameraNameById(cameraId);
					camerasInfo.Add(new MonitoringCamera(cameraId, cameraName));					
				}
				// The camera list always comes from the structure provider and replaces whatever
				// the report carried.
				oneWorkstationInfo.Cameras = camerasInfo;
				
				if (!_info.ContainsKey(oneWorkstationInfo.ServerId))
					_info.Add(oneWorkstationInfo.ServerId, oneWorkstationInfo);
				else
					_info[oneWorkstationInfo.ServerId] = oneWorkstationInfo;
			}
		}

		private void CheckRemovedServers()
		{
			var knownServers = _monitoringStructureProvider.Servers;
			// Keys are copied to a list first because removing from a Dictionary while enumerating
			// it throws. The caller must hold _locker.
			var serversForRemove = _info.Where(storingItem => !knownServers.Contains(storingItem.Key)).Select(storingItem => storingItem.Key).ToList();
		
			foreach (var keyForRemove in serversForRemove)
			{
				_info.Remove(keyForRemove);
			}
		}		

		readonly object _locker = new object();
		readonly Dictionary<Guid, WorkstationInfo> _info = new Dictionary<Guid, WorkstationInfo>();
		
		private readonly IMonitoringStructureProvider _monitoringStructureProvider;		
	}
}
