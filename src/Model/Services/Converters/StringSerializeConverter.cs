/*
 * Keeps a JSON fragment as text. Reading turns whatever token sits at a string property into its
 * JSON text. Writing emits the string unquoted, as raw JSON.
 */
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Workstation.Utils;

namespace Workstation.Model.Services.Converters
{
    /// <summary>
    /// Name: StringSerializeConverter
    /// Purpose: Make JsonConvert serialize the value as raw string.
    /// </summary>
    public class StringSerializeConverter: JsonConverter
    {
        private static ILog _logger = LogManager.GetLogger(typeof(StringSerializeConverter).FullName);

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var json = JToken.Load(reader);
                // An object or array token comes back as its indented JSON text, while a string
                // token comes back as its bare value without quotes.
                return json.ToString();
            
            }
            catch (Exception ex)
            {
                _logger.Error(e => e("When we try to read json value ({0}) by type ({1}), ex:{2}", reader?.ToString(), objectType.Name, ex));
                // A read failure is logged and the default for string is returned instead of
                // throwing.
                return objectType.GetDefault();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The string is inserted verbatim, so it must already be valid JSON for the output to
            // parse.
            writer.WriteRawValue(value as string);
        }
    }
}
