/*
 * A mutable snapshot of one server's state: version, edition, archive size, write speed and depth,
 * uptime, resource use, connected clients, per-camera statistics and problem flags. Every member
 * has a public getter and setter, so the object can be filled one property at a time.
 */
namespace MiroNex.WebJson;
[Serializable]
[GardalorSerializable]
public class ServerMonitoringInfo
{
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
