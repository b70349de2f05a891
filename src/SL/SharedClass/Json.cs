using Newtonsoft.Json;

namespace SharedClass
{
    public static class Json
    {
        /// <summary>
        /// The object the JSON text describes, or null when the text is not JSON.
        /// </summary>
        public static T ToObject<T>(string json) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
