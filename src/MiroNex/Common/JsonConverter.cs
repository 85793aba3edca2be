/*
 * Thin wrappers that serialize and deserialize with Newtonsoft JsonConvert's default settings,
 * offered as both static and instance methods.
 */
using Newtonsoft.Json;

namespace MiroNex.Common
{
    class JsonConverter
    {
        public static T DeserializeObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public static string SerializeObject(object obj) => JsonConvert.SerializeObject(obj);

        public T DeserializeObj<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        public string SerializeObj(object obj) => JsonConvert.SerializeObject(obj);
    }
}
