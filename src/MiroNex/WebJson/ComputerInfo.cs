/*
 * Host CPU, RAM use and total RAM in megabytes, plus the load on each network adapter.
 */
namespace MiroNex.WebJson
{
[Serializable]
[GardalorSerializable]
public class ComputerInfo
{
    public double Cpu { get; set; }
    public double RamMb { get; set; }
    public double TotalRamMb { get; set; }
    public List<NetworkAdapterInfo> Adapters { get; set; }
}
}
