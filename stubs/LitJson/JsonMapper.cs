// Replacement of LitJson (not served by the package registry): the two calls Evmera makes, handed on to System.Text.Json
// with LitJson's rules: the object's runtime type, public fields and properties, names as written.
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerOptions OPTIONS = new JsonSerializerOptions { IncludeFields = true };

        public static T ToObject<T>(string json) => JsonSerializer.Deserialize<T>(json, OPTIONS);

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), OPTIONS);
    }
}
