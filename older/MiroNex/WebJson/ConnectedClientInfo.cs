/*
 * Describes one client connected to a server: its IP, its user, and what kind of client it is.
 * Values are set only through the constructor.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MiroNex.WebJson
{
    [Serializable]
    [GardalorSerializable]
    public class ConnectedClientInfo
    {
        private readonly string _ip;
        private readonly string _user;
        private readonly ClientType _clientType;

        public string Ip => _ip;
        public string User => _user;
        /// <summary>
        /// Written as the enum member name under the key clientType. The DefaultValue and Populate
        /// settings name Unknown as the value to use when that key is missing on read.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("clientType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(ClientType.Unknown)]
        public ClientType ClientType => _clientType;

        public ConnectedClientInfo(string ip, string user, ClientType clientType)
        {
            _ip = ip;
            _user = user;
            _clientType = clientType;
        }
    }
}
