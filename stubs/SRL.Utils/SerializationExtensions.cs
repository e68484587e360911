// Stand-in for the SRL utilities (assembly SRL.Utils): the JSON Serialize/Deserialize extension
// methods the web service and the integrity tests call, done with Newtonsoft.Json. The text is
// always plain JSON (the callers' compression flags change nothing). Written from the callers.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SRL.Utils
{
    public static class SerializationExtensions
    {
        /// <summary>JSON text of the object; serialized tells whether the text was made (it is null otherwise).</summary>
        public static string Serialize(this object value, bool indented, out bool serialized)
        {
            try
            {
                string text = JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
                serialized = true;
                return text;
            }
            catch (JsonException)
            {
                serialized = false;
                return null;
            }
        }

        /// <summary>As above with the caller's settings (the defaults when null); success turns false on failure.</summary>
        public static string Serialize(this object value, JsonSerializerSettings settings, bool compress, ref bool success)
        {
            try
            {
                return JsonConvert.SerializeObject(value, settings ?? new JsonSerializerSettings());
            }
            catch (JsonException)
            {
                success = false;
                return null;
            }
        }

        /// <summary>The object of the JSON text; a text with members T lacks is refused (the callers tell the shapes of stored values apart by this).</summary>
        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });
        }

        /// <summary>
        /// As above; for an interface or abstract T the text names its type ($type), which must be
        /// one of T's implementations.
        /// </summary>
        public static T Deserialize<T>(this string json, bool compressed)
        {
            if (!typeof(T).IsInterface && !typeof(T).IsAbstract)
                return json.Deserialize<T>();
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error, TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new ImplementationBinder(typeof(T)) });
        }

        private class ImplementationBinder : DefaultSerializationBinder
        {
            private readonly Type baseType;

            public ImplementationBinder(Type baseType)
            {
                this.baseType = baseType;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = base.BindToType(assemblyName, typeName);
                if (!baseType.IsAssignableFrom(type))
                    throw new JsonSerializationException(typeName + " is not a " + baseType.Name);
                return type;
            }
        }
    }
}
