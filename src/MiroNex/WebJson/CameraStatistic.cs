/*
 * Per-camera traffic and status for one server. Newtonsoft.Json deserializes it through the marked
 * constructor, whose parameter names match the get-only properties. Three older single-stream
 * members are kept but marked obsolete, pointing to StreamsStatuses instead.
 */
using Newtonsoft.Json;

namespace MiroNex.WebJson;

[Serializable]
[GardalorSerializable]
public class CameraStatistic
{
    [JsonConstructor]
    public CameraStatistic(Guid id, string name,
        bool altEnabled, double receiveVideoMbps, double receiveAltVideoMbps, double writeVideoMbps,
        string status,
        Dictionary<Gardalor.StreamTypes, StreamStatus> streamsStatuses)
    {
        Id = id;
        Name = name;
        AltEnabled = altEnabled;
        ReceiveVideoMbps = receiveVideoMbps;
        ReceiveAltVideoMbps = receiveAltVideoMbps;
        WriteVideoMbps = writeVideoMbps;
        Status = status;
        StreamsStatuses = streamsStatuses;
    }

    public Guid Id { get; }
    public string Name { get; }
    
    [Obsolete("Используйте StreamsStatuses")]
    public bool AltEnabled { get; }
    
    [Obsolete("Используйте StreamsStatuses")]
    public double ReceiveVideoMbps { get; }
    
    [Obsolete("Используйте StreamsStatuses")]
    public double ReceiveAltVideoMbps { get; }

    public double WriteVideoMbps { get; }
    public string Status { get; }
    
    /// <summary>
    /// Required.AllowNull means the JSON must contain this property, although its value may be
    /// null; a missing key makes deserialization fail.
    /// </summary>
    [JsonProperty(Required = Required.AllowNull)]
    public Dictionary<Gardalor.StreamTypes, StreamStatus> StreamsStatuses { get; }
}
