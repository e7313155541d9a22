/*
 * Exposes an IDictionary's Values collection so list controls can bind to a dictionary. Any other
 * value passes through unchanged in both directions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class DictionaryToListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IDictionary)
            {
                return ((IDictionary)value).Values;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
