/*
 * Reads enums leniently. EnumHelper is tried first, then the stock string conversion for string
 * tokens, and anything that still fails becomes the enum type's default instead of an exception.
 * Writing emits the enum value through WriteValue.
 */
using System;
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Workstation.Model.Utils;
using Workstation.Utils;

namespace Workstation.Model.Services.Converters
{
    /// <summary>
    /// Name: EnumSerializeConverter
    /// Purpose: Ignore unspecified error during deserialize enum.
    /// </summary>
    public class EnumSerializeConverter : StringEnumConverter
    {
        private static ILog _logger = LogManager.GetLogger(typeof(EnumSerializeConverter).FullName);
        /// <summary>
        /// Passed through to EnumHelper.GetEnumValue; its effect is defined there.
        /// </summary>
        private bool _isRestricted;


        public EnumSerializeConverter():this(false)
        {
        }

        public EnumSerializeConverter(bool isRestricted = false)
        {
            _isRestricted = isRestricted;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return EnumHelper.GetEnumValue(reader.Value?.ToString(), objectType, _isRestricted);
            }
            catch (Exception ex)
            {
                // Errors from EnumHelper are logged, not thrown, so the fallbacks below still run.
                _logger.Error(e => e("When we try to read json value ({0}) by type ({1}), ex:{2}", reader.Value?.ToString(), objectType.Name, ex));
            }

            // Only string tokens reach the base string-to-enum conversion; any other token skips
            // straight to the default.
            if (reader.Value is string)
            {
                try
                {
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }
                catch(JsonSerializationException jse)
                {
                    _logger.Debug("Fail to convert string into existing CloudEnvironmentState, return Unknown state.", jse);
                }
            }
            // The last resort is objectType.GetDefault(), so a value that both conversions reject
            // still does not raise from this method.
            return objectType.GetDefault();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the enum through WriteValue rather than as the name string the base
            // StringEnumConverter would produce.
            writer.WriteValue(value);
        }
    }
}
