using Newtonsoft.Json;

namespace Tools
{
    public static class Json
    {
        public static T JsonToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>经 JSON 深拷贝</summary>
        public static T Clone<T>(T obj) => JsonToObject<T>(JsonConvert.SerializeObject(obj));
    }
}
