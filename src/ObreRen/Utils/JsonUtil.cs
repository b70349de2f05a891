/*
 * A thin generic wrapper over Json.NET deserialization; its exceptions go on to the caller.
 */
using Newtonsoft.Json;

namespace ObreRen.Utils
{
    public static class JsonUtil
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
