using Newtonsoft.Json;

namespace LanvoDor.Common.Library.Public
{
    /// <summary>
    /// JSON as the platform's services send and read it, over Newtonsoft.Json.
    /// </summary>
    public static class JsonSerializer
    {
        private static readonly JsonSerializerSettings _typedSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Keeps the concrete type of members declared as a base type or interface (such as the
        /// nodes of a serialized expression), so that they read back as that type.
        /// </summary>
        public static string SerializeObjectNewtonsoft(object value)
        {
            return JsonConvert.SerializeObject(value, _typedSettings);
        }

        public static T DeserializeObjectNewtonsoft<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _typedSettings);
        }
    }
}
