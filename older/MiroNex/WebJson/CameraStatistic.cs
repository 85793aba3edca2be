/*
 * Per-camera statistics: id, name, status text, write bitrate and per-stream state keyed by stream
 * type, with older flat main/alt stream fields kept for compatibility.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class CameraStatistic
    {
        /// <summary>
        /// Json.NET builds the object through this constructor, matching JSON property names to
        /// parameter names, because the properties are get-only.
        /// </summary>
        [JsonConstructor]
        public CameraStatistic(Guid id,
            string name,
            bool altEnabled,
            double receiveVideoMbps,
            double receiveAltVideoMbps,
            double writeVideoMbps,
            string status,
            Dictionary<Gardalor.StreamTypes, StreamStatus> streamsStatuses)
        {
            this.Id = id;
            this.Name = name;
            this.AltEnabled = altEnabled;
            this.ReceiveVideoMbps = receiveVideoMbps;
            this.ReceiveAltVideoMbps = receiveAltVideoMbps;
            this.WriteVideoMbps = writeVideoMbps;
            this.Status = status;
            this.StreamsStatuses = streamsStatuses;
        }

        public Guid Id { get; }
        public string Name { get; }

        /// <summary>
        /// These three members hold flat main/alt stream values. Per-stream data lives in
        /// StreamsStatuses, keyed by stream type.
        /// </summary>
        [Obsolete("Используйте StreamsStatuses")]
        public bool AltEnabled { get; }

        [Obsolete("Используйте StreamsStatuses")]
        public double ReceiveVideoMbps { get; }

        [Obsolete("Используйте StreamsStatuses")]
        public double ReceiveAltVideoMbps { get; }

        public double WriteVideoMbps { get; }
        public string Status { get; }

        /// <summary>
        /// Required.AllowNull means the key must be present in the JSON but may be null. If the key
        /// is missing, Json.NET throws during deserialization.
        /// </summary>
        [JsonProperty(Required = Required.AllowNull)]
        public Dictionary<Gardalor.StreamTypes, StreamStatus> StreamsStatuses { get; }
    }
}
