/*
 * Minimal camera reference, id plus display name, listed per server in WorkstationInfo.Cameras.
 */
using System;
using Newtonsoft.Json.Serialization;

namespace MiroNex.WebJson
{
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
}
