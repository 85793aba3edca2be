/*
 * Everything reported for one server in one snapshot: id, name, URL, the server's local time,
 * hardware load, server details and the camera list. Identity fields are set only in the
 * constructor. Time, load, details and cameras have public setters and can be replaced afterwards.
 */
using System;
using System.Collections.Generic;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class WorkstationInfo
    {
        public WorkstationInfo(List<MonitoringCamera> cameras, ServerMonitoringInfo serverInfo, Guid serverId,
            string serverName, string serverUrl, DateTime localTime,ComputerInfo computerInfo)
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
        //Local time is he time within the server resides
        public DateTime LocalTime { get; set; }
        public ComputerInfo ComputerInfo { get; set; }

        public ServerMonitoringInfo ServerInfo { get; set; }
        public List<MonitoringCamera> Cameras { get; set; }
    }
}
