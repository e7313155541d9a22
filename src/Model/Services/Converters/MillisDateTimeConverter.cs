/*
 * Converts a DateTime to and from milliseconds since the Unix epoch, counted in UTC.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace Workstation.Model.Services.Converters
{
	public class MillisDateTimeConverter : JsonConverter
	{
		#region Override

		public override bool CanConvert (Type objectType)
		{
			return objectType == typeof(DateTime);
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var strVal = Convert.ToString (reader.Value, CultureInfo.InvariantCulture);
			double ticks = 0;
			// The value is parsed as a float in invariant culture, so 1500.5 adds 1.5 seconds to
			// the epoch, and the result has Kind Utc.
			if (double.TryParse(strVal, NumberStyles.Float, CultureInfo.InvariantCulture, out ticks)) {
				var rtn = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				return rtn.AddMilliseconds (ticks);
			}

			// A missing or non-numeric value becomes DateTime.MinValue instead of an error.
			return default(DateTime);
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is DateTime) {
				var date = (DateTime)value;
				// Local times are converted to UTC before subtracting, and ToUniversalTime treats
				// an Unspecified kind as local; a value that is not a DateTime writes nothing.
				var totalMilliseconds = (date.ToUniversalTime () - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
				writer.WriteValue (totalMilliseconds);
			}
		}

		#endregion
	}
}
