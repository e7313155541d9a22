/*
 * Reads a JSON value that may be one item or an array into a List<T>: an array converts as a
 * whole, and any other token, a JSON null included, becomes a one-item list. CanWrite is false, so
 * Json.NET writes these lists itself.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Workstation.Model.Services.Converters
{
    public class SingleOrArrayJsonConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<T>);
        }

        public override object ReadJson(JsonReader reader, Type objecType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            if (token.Type == JTokenType.Array)
            {
                return token.ToObject<List<T>>();
            }

            // Example: 5 gives [5] and [1,2] gives [1,2]; ToObject gets no serializer argument, so
            // the caller's settings are not applied here.
            return new List<T> { token.ToObject<T>() };
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
