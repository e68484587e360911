// Stand-in for the SRL utilities (assembly SRL.Utils): the JSON Serialize/Deserialize extension
// methods the web service calls, done with Newtonsoft.Json. Written from the callers.
using System;
using Newtonsoft.Json;

namespace SRL.Utils
{
    public static class SerializationExtensions
    {
        /// <summary>JSON text of the object; error tells whether it failed (the text is then null).</summary>
        public static string Serialize(this object value, bool indented, out bool error)
        {
            try
            {
                error = false;
                return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
            }
            catch (JsonException)
            {
                error = true;
                return null;
            }
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
