/*
 * Builds serializer settings that apply one converter to each type its CanConvert accepts, by
 * passing that check as the factory of a GenericSerializationContract; other types get default
 * handling.
 */
using Newtonsoft.Json;
using System;

namespace Workstation.Utils
{
    public static class JsonConverterExtensions
    {
        public static JsonSerializerSettings CreateSerializerSettings(this JsonConverter converter)
        {
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }

            Func<Type, JsonConverter> converterFactory = (type) => converter.CanConvert(type) ? converter : null;

            return new JsonSerializerSettings
            {
                ContractResolver = new GenericSerializationContract(converterFactory)
            };
        }
    }
}
