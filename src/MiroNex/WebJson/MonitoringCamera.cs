/*
 * Camera identity only: an Id and a Name, set once by the constructor.
 */
namespace MiroNex.WebJson;

[Serializable]
[GardalorSerializable]
public class MonitoringCamera 
{
    public MonitoringCamera(Guid id, string name)
    {
        Id = id;
        Name = name;
    }
    
    public Guid Id { get; private set; }
    public string Name { get; private set; }
}
