/*
 * Replacement for Utilities.JsonExport (the library is not served here), written from its callers:
 * objects to and from JSON text and files, handing on to Newtonsoft.Json.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Utilities
{
    public static class JsonExport
    {
        public static T FromString<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>The JSON text of one member of a JSON object.</summary>
        public static string GetContent(string json, string key) => JObject.Parse(json)[key]?.ToString(Formatting.None);

        public static string ToString(object obj, bool indented) => JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None);

        public static void ToFile(object obj, string path, bool indented) => File.WriteAllText(path, ToString(obj, indented));
    }
}
