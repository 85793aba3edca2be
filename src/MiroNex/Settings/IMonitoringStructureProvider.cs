/*
 * Contract for the configured server and camera layout: Servers lists server Guids, and the other
 * members look up cameras, names and addresses by Guid.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.Settings
{
    public interface IMonitoringStructureProvider
	{
		void SaveMonitoringServers(MonitoringStructureInfo monitoringStructure);

		void DetachServer(Guid serverId);

		List<Guid> Servers { get; }

		List<Guid> GetCamerasByServerId(Guid id);

		string GetServerNameById(Guid id);

		string GetServerIpById(Guid id);

		string GetCameraNameById(Guid id);

		string GetCameraIpById(Guid id);
	}
}
