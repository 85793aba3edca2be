/*
 * Wraps the per-server snapshots into one object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class TotalMonitoringInfo
    {
        //показания о физ ресурсах и состоянии сервера 
        public List<WorkstationInfo> Servers { get; }

        public TotalMonitoringInfo(List<WorkstationInfo> servers)
        {
            // ToList copies the list, so later changes to the caller's list don't show here. A
            // null argument makes ToList throw.
            Servers = servers.ToList();
        }


    }
}
