/*
 * A network adapter's name with its maximum and current values, fixed by the constructor through
 * private setters.
 */
namespace MiroNex.WebJson
{
[Serializable]
[GardalorSerializable]
public class NetworkAdapterInfo
{
    public NetworkAdapterInfo(string name, double max, double current)
    {
        Name = name;
        Max = max;
        Current = current;
    }

    public string Name { get; private set; }
    public double Max { get; private set; }
    public double Current { get; private set; }
}
}
