/*
 * Wraps the data for all servers; ToList copies the list passed in, so later changes to that list
 * are not seen here.
 */
using System.Linq;

namespace MiroNex.WebJson
{
[Serializable]
[GardalorSerializable]
public class TotalMonitoringInfo
{
    public TotalMonitoringInfo(List<WorkstationInfo> servers)
    {
        Servers = servers.ToList();
    }

    public List<WorkstationInfo> Servers { get; }

}
}
