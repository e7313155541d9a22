/*
 * Lets a member typed as an abstraction be read as the concrete type T.
 */
using Newtonsoft.Json;
using System;

namespace Workstation.Model.Services.Converters
{
    public class ConcreteConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Claims every type, so when attached to a member it always reads T whatever
            // objectType is; writing serializes the runtime value unchanged.
            return true;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<T>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
