/*
 * One client connected to a server: its address, its user and its client type, all fixed by the
 * constructor.
 */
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
    /// Serialized as a string under the name clientType; when the key is missing on read, Populate
    /// fills in ClientType.Unknown.
    /// </summary>
    [JsonProperty("clientType", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(ClientType.Unknown)]
    [JsonConverter(typeof(StringEnumConverter))]
    public ClientType ClientType => _clientType;

    public ConnectedClientInfo(string ip, string user, ClientType clientType)
    {
        _ip = ip;
        _user = user;
        _clientType = clientType;
    }
}
}
