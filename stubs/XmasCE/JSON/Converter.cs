// Stand-in for the outside framework's XmasCE.JSON.Converter: reads a JSON text into an object's
// fields; a field named with the prefix (such as "_MatchFirmware" with "_") takes the key without it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace XmasCE.JSON
{
    public static class Converter
    {
        public static T Deserialize<T>(Stream stream, string fieldPrefix)
        {
            JsonSerializer serializer = new JsonSerializer { ContractResolver = new FieldResolver(fieldPrefix) };
            using (StreamReader reader = new StreamReader(stream))
                return (T)serializer.Deserialize(reader, typeof(T));
        }

        private class FieldResolver : DefaultContractResolver
        {
            private readonly string prefix;

            public FieldResolver(string prefix)
            {
                this.prefix = prefix ?? string.Empty;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    JsonProperty property = CreateProperty(field, memberSerialization);
                    if (field.Name.StartsWith(prefix))
                        property.PropertyName = field.Name.Substring(prefix.Length);
                    property.Readable = property.Writable = true;
                    properties.Add(property);
                }
                return properties;
            }
        }
    }
}
