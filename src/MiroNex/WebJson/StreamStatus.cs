/*
 * One stream's enabled flag and bitrate.
 */
using Newtonsoft.Json;

namespace MiroNex.WebJson;

[Serializable]
[GardalorSerializable]
public class StreamStatus
{
    [JsonConstructor]
    public StreamStatus(bool isEnabled,  double videoMbps)
    {
        IsEnabled = isEnabled;
        VideoMbps = videoMbps;
    }

    /// <summary>
    /// Include keeps false and 0 in the output even when the serializer is set to omit default
    /// values.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public bool IsEnabled { get; }
    
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
    public double VideoMbps { get; }
}
