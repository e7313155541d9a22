/*
 * Returns the runtime type of the bound value, with every enum collapsed to typeof(Enum) so all
 * enums share one match; null passes through as null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class DataTypeConverter : IValueConverter
    {
        /// <summary>
        /// convert currentData's type to type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            // A DayOfWeek value, for example, yields typeof(Enum), not typeof(DayOfWeek).
            if (value.GetType().IsEnum)
            {
                return typeof(Enum);
            }

            return value.GetType();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
