// Replacement of LitJson (not served by the package registry): the two calls Evmera makes, handed on to System.Text.Json
// with LitJson's rules: the object's runtime type, public fields and properties, names as written.
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        static readonly JsonSerializerOptions OPTIONS = new JsonSerializerOptions { IncludeFields = true };

        public static T ToObject<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, OPTIONS);
            }
            catch (System.Text.Json.JsonException exception)
            {
                throw new JsonException(exception.Message);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), OPTIONS);
    }

    // What LitJson throws for a text that is not the JSON asked for.
    public class JsonException : System.Exception
    {
        public JsonException(string message) : base(message) { }
    }
}
