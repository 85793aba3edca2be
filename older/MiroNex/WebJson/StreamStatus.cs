/*
 * State of one video stream, its enabled flag and bitrate, stored as a value in
 * CameraStatistic.StreamsStatuses.
 */
using System;
using Newtonsoft.Json;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class StreamStatus
    {
        [JsonConstructor]
        public StreamStatus(bool isEnabled, double videoMbps)
        {
            this.IsEnabled = isEnabled;
            this.VideoMbps = videoMbps;
        }

        /// <summary>
        /// Include makes false and 0 appear in the JSON instead of being dropped as default values.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsEnabled { get; }


        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public double VideoMbps { get; }
    }
}
