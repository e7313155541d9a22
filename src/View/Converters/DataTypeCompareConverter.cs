/*
 * Returns true when the bound value is an instance of the type given as parameter; a null value or
 * null parameter gives false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class DataTypeCompareConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            Type valueComparer;
            if (parameter is Type)
            {
                valueComparer = (Type)parameter;
            }
            else
            {
                // A non-Type parameter stands for its own runtime type, so a string parameter
                // matches string values.
                valueComparer = parameter.GetType();
            }

            // Derived types and implemented interfaces also match.
            if (valueComparer.IsInstanceOfType(value))
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
