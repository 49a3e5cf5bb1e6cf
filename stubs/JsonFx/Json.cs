// Stand-in for the JsonFx library (JsonFx.Json), which is not served on NuGet: handed on to System.Text.Json.
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonFx.Json
{
    /// <summary>
    /// Serializes and parses JSON through System.Text.Json, with public fields included, enums as
    /// names and case-insensitive names when parsing.
    /// </summary>
    public class JsonWriter
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), Options);
        }
    }

    public class JsonReader
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() },
        };

        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            return JsonSerializer.Deserialize<T>(value, Options);
        }
    }
}
