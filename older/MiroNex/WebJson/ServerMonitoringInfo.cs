/*
 * Mutable snapshot of one server's reported state: version, edition and state text, archive size,
 * write speed and depth, uptime, memory, CPU, threads, replication role, connected clients,
 * per-camera statistics and grouped problem flags.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class ServerMonitoringInfo
    {
        //Информация о сервере
        public string ServerVersion { get; set; }
        public string ServerEdition { get; set; }
        public string ServerState { get; set; }

        public double ArchiveSizeMb { get; set; }
        public double ArchiveWriteSpeedMBps { get; set; }
        public double ArchiveDepthDays { get; set; }
        public double UptimeHours { get; set; }
        public double RamMb { get; set; }
        public double Cpu { get; set; }
        public int Threads { get; set; }
        public bool IsReplicationServer { get; set; }
        public List<ConnectedClientInfo> Clients { get; set; }
        public List<CameraStatistic> Cameras { get; set; }
        public ServerProblemsInfo Problems { get; set; }
    }
}
