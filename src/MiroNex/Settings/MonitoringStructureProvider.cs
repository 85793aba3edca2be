/*
 * Holds the monitored layout — systems, each with servers, each with cameras — and answers lookups
 * by id. The list comes from ISettingsProvider.GetMonitoringStructureInfos. With SettingsProvider,
 * that is the Settings object's own list, so changes made here also change what gets persisted.
 * _servers is a flat cache of server ids, rebuilt by FillServersInfo after every change.
 * SaveMonitoringServers and DetachServer modify the layout under _locker, and lookups search it
 * under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroNex.Settings
{
    public class MonitoringStructureProvider : IMonitoringStructureProvider
    {
        /// <summary>
        /// Guards both _monitoringServersInfo and _servers.
        /// </summary>
        private readonly object _locker = new object();
        private readonly ISettingsProvider _settingsProvider;

        private readonly List<MonitoringStructureInfo> _monitoringServersInfo;
        private readonly List<Guid> _servers = new List<Guid>();

        public List<Guid> Servers
        {
            get
            {
                lock (_locker)
                {
                    // Returns a copy, so callers can enumerate it without holding the lock while
                    // the cache is rebuilt.
                    return _servers.ToList();
                }
            }
        }

        public MonitoringStructureProvider(ISettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;

            // The constructor takes no lock. Only calls made after construction are serialized.
            _monitoringServersInfo = _settingsProvider.GetMonitoringStructureInfos();

            FillServersInfo();
        }

        public List<Guid> GetCamerasByServerId(Guid id)
        {
            // An unknown server id yields an empty list. The camera loop runs on the found server
            // after GetServer has released the lock.
            var monitoringServerInfo = GetServer(id);
            if (monitoringServerInfo == null)
                return new List<Guid>();

            var cameras = new List<Guid>();
            foreach (var cameraInfo in monitoringServerInfo.CameraInfos)
            {
                cameras.Add(cameraInfo.CameraId);
            }

            return cameras;
        }

        #region GetPropertyById

        public string GetServerNameById(Guid id)
        {
            var server = GetServer(id);
            // Unknown ids return an empty string, never null, so log lines and problem arguments
            // show a blank instead of throwing.
            return server != null ? server.ServerName : string.Empty;
        }

        public string GetServerIpById(Guid id)
        {
            var server = GetServer(id);
            return server != null ? server.ServerIp : string.Empty;
        }

        public string GetCameraNameById(Guid id)
        {
            var camera = GetCamera(id);
            return camera != null ? camera.CameraName : string.Empty;
        }

        public string GetCameraIpById(Guid id)
        {
            var camera = GetCamera(id);
            return camera != null ? camera.CameraIp : string.Empty;
        }

        #endregion

        public void SaveMonitoringServers(MonitoringStructureInfo monitoringStructure)
        {
            lock (_locker)
            {
                // Intersect matches servers by MonitoringServerInfo's own equality, not only by
                // ServerId.
                var newServers = new HashSet<MonitoringServerInfo>(monitoringStructure.Servers);

                var monitoringStructuresToRemove = new HashSet<MonitoringStructureInfo>();
                //find all intersect servers in all old monitoring structures
                foreach (var oldMonitoringStructureInfo in _monitoringServersInfo)
                {
                    // Each server in the incoming structure is removed from every stored system.
                    // This is how a moved server ends up belonging to only one system.
                    var hashSetOldMonitoringInfo = new HashSet<MonitoringServerInfo>(oldMonitoringStructureInfo.Servers);
                    var intersectServers =
                        newServers.Intersect(hashSetOldMonitoringInfo);

                    foreach (var intersectServer in intersectServers)
                    {
                        oldMonitoringStructureInfo.Servers.Remove(intersectServer);
                    }

                    // A system left with no servers after the removal is scheduled to be dropped.
                    if (oldMonitoringStructureInfo.Servers.Count == 0)
                        monitoringStructuresToRemove.Add(oldMonitoringStructureInfo);
                }

                //remove monitoring structure with empty server lists
                foreach (var monitoringStructureInfo in monitoringStructuresToRemove)
                {
                    _monitoringServersInfo.Remove(monitoringStructureInfo);
                }

                //remove monitoring structure with same systemId
                if (_monitoringServersInfo.Any(a => a.SystemId == monitoringStructure.SystemId))
                {
                    // If the stored system with the same SystemId equals the incoming one, the
                    // call ends here. Nothing is persisted and _servers is not rebuilt.
                    var structToRemove = _monitoringServersInfo.First(a => a.SystemId == monitoringStructure.SystemId);

                    if (structToRemove.Equals(monitoringStructure))
                        return;

                    // Otherwise the stored system with that SystemId is replaced by the incoming
                    // one.
                    _monitoringServersInfo.Remove(structToRemove);
                }

                //keep new structure
                _monitoringServersInfo.Add(monitoringStructure);
                // This removes the just-added structure by SystemId, adds it back and persists the
                // whole list. The result is one copy of the system, saved to the settings file.
                SaveMonitoringServersInternal(monitoringStructure);

                // This runs under the lock, so readers of Servers never see a half-built list.
                FillServersInfo();
            }
        }

        public void DetachServer(Guid serverId)
        {
            lock (_locker)
            {
                var monitStructsToRemove = new List<MonitoringStructureInfo>();
                foreach (var oldMonitoringStructureInfo in _monitoringServersInfo)
                {
                    // Only the first server with this id is removed from each system. Any system
                    // that ends up empty is dropped, including one that was already empty.
                    var serverToDetach = oldMonitoringStructureInfo.Servers
                        .FirstOrDefault(server => server.ServerId == serverId);
                    if (serverToDetach != null) oldMonitoringStructureInfo.Servers.Remove(serverToDetach);

                    if (oldMonitoringStructureInfo.Servers.Count == 0)
                        monitStructsToRemove.Add(oldMonitoringStructureInfo);
                }

                //remove monitoring structure with empty server lists
                foreach (var monitStructToRemove in monitStructsToRemove)
                {
                    _monitoringServersInfo.Remove(monitStructToRemove);
                }

                FillServersInfo();
                // Persists the whole list every time, even when no system contained the server.
                _settingsProvider.SaveMonitoringServers(_monitoringServersInfo);
            }
        }

        /// <summary>
        /// Callers hold _locker, except the constructor. It rebuilds the id cache, then logs the
        /// full tree with systems numbered from 1 in list order.
        /// </summary>
        private void FillServersInfo()
        {
            _servers.Clear();
            foreach (var monitoringStructureInfo in _monitoringServersInfo)
            {
                foreach (var serverInfo in monitoringStructureInfo.Servers)
                    _servers.Add(serverInfo.ServerId);
            }

            var serverListInfo = "Servers list: ";
            var systemNumber = 1;
            foreach (var monitoringStructureInfo in _monitoringServersInfo)
            {
                serverListInfo += $"\n\tsystem: {systemNumber}";
                foreach (var serverInfo in monitoringStructureInfo.Servers)
                {
                    serverListInfo += $"\n\t\tserver name: {serverInfo.ServerName}, id: {serverInfo.ServerId}, ip: {serverInfo.ServerIp}";

                    foreach (var cameraInfo in serverInfo.CameraInfos)
                    {
                        serverListInfo += $"\n\t\t\tcamera name: {cameraInfo.CameraName}, id: {cameraInfo.CameraId}, ip: {cameraInfo.CameraIp}";
                    }
                }
            }

            MonitoringLogger.InfoLogger.Info(serverListInfo);
        }

        /// <summary>
        /// A linear search that returns the first matching server across all systems. It returns
        /// the live object, not a copy.
        /// </summary>
        private MonitoringServerInfo GetServer(Guid id)
        {
            lock (_locker)
            {
                foreach (var monitoringStructureInfo in _monitoringServersInfo)
                {
                    foreach (var serverInfo in monitoringStructureInfo.Servers)
                    {
                        if (serverInfo.ServerId == id)
                            return serverInfo;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The same search as GetServer, one level deeper. A camera id repeated under several
        /// servers resolves to the first one found.
        /// </summary>
        private MonitoringCameraInfo GetCamera(Guid id)
        {
            lock (_locker)
            {
                foreach (var monitoringStructureInfo in _monitoringServersInfo)
                {
                    foreach (var serverInfo in monitoringStructureInfo.Servers)
                    {
                        //camera
                        foreach (var cameraInfo in serverInfo.CameraInfos)
                        {
                            if (cameraInfo.CameraId == id)
                                return cameraInfo;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// This runs inside SaveMonitoringServers' lock and writes the whole list through the
        /// settings provider.
        /// </summary>
        private void SaveMonitoringServersInternal(MonitoringStructureInfo monitoringStructure)
        {
            //remove monitoring structure with same systemId
            if (_monitoringServersInfo.Any(a => a.SystemId == monitoringStructure.SystemId))
            {
                var structToRemove = _monitoringServersInfo.First(a => a.SystemId == monitoringStructure.SystemId);
                _monitoringServersInfo.Remove(structToRemove);
            }

            //keep new structure
            _monitoringServersInfo.Add(monitoringStructure);
            _settingsProvider.SaveMonitoringServers(_monitoringServersInfo);
        }
    }
}
