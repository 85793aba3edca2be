/*
 * A problem record prepared for the web page: a localized message and a local time string next to
 * the UTC time, an Id, an Index and the server name with its address. The setters are private, so
 * the constructor fixes every value.
 */
namespace MiroNex.WebJson;
[Serializable]
[GardalorSerializable]
public class BrowserProblems
{
    public long Index { get; private set; }
    public Guid Id { get; private set; }
    public string LocalizedMessage { get; private set; }
    public string LocalTime { get; private set; }
    public DateTime TimeUtc { get; private set; }
    public string ServerNameAndAddress { get; private set; }
    
    public BrowserProblems(Guid id, string localizedMessage, string localTime, string serverNameAndAddress, long index, DateTime timeUtc)
    {
        Id = id;
        LocalizedMessage = localizedMessage;
        LocalTime = localTime;
        ServerNameAndAddress = serverNameAndAddress;
        Index = index;
        TimeUtc = timeUtc;
    }
}
