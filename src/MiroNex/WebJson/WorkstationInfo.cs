/*
 * Everything reported for one server: identity, URL, local clock, host computer data, server
 * monitoring info and camera list. The identity fields have private setters and keep their
 * constructed values, while LocalTime, ComputerInfo, ServerInfo and Cameras can be replaced later.
 */
namespace MiroNex.WebJson;
[Serializable]
[GardalorSerializable]
public class WorkstationInfo
{
    public WorkstationInfo(List<MonitoringCamera> cameras, ServerMonitoringInfo serverInfo, Guid serverId, string serverName, string serverUrl, DateTime localTime, ComputerInfo computerInfo)
    {
        Cameras = cameras;
        ServerInfo = serverInfo;
        ServerId = serverId;
        ServerName = serverName;
        ServerUrl = serverUrl;
        LocalTime = localTime;
        ComputerInfo = computerInfo;
    }

    public Guid ServerId { get; private set; }
    public string ServerName { get; private set; }
    public string ServerUrl { get; private set; }
    public DateTime LocalTime { get; set; }
    public ComputerInfo ComputerInfo { get; set; }
    public ServerMonitoringInfo ServerInfo { get; set; }
    public List<MonitoringCamera> Cameras { get; set; }
}
