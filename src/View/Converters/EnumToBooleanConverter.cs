/*
 * Binds radio buttons to an enum property. Each button's parameter names one enum member, and
 * Convert is true only for the button whose member equals the current value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    // https://stackoverflow.com/questions/398341/how-can-i-bind-radiobuttons-to-an-enum
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringParameter = parameter as string;
            if (stringParameter == null)
            {
                return Binding.DoNothing;
            }

            // A parameter string that names no member of the value's enum gives DoNothing, so the
            // button's state is left as it is.
            if (!Enum.IsDefined(value.GetType(), value) || !Enum.IsDefined(value.GetType(), parameter))
            {
                return Binding.DoNothing;
            }

            object paramValue = Enum.Parse(value.GetType(), stringParameter);

            return paramValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringParameter = parameter as string;
            if (stringParameter == null)
            {
                return Binding.DoNothing;
            }
            // Ignores the incoming bool and parses the button's parameter into the bound
            // property's enum type.
            return Enum.Parse(targetType, stringParameter);
        }
    }
}
