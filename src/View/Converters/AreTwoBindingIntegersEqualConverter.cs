/*
 * Reports whether the first bound integer equals the second plus an optional integer offset given
 * as the converter parameter. It returns false when there are fewer than two values or either
 * value is not an Int32.
 */
using Common.Logging;
using System;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class AreTwoBindingIntegersEqualConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null && values.Length >= 2 && values[0] is Int32 && values[1] is Int32)
            {
                var addByOneValue = 0;

                if (parameter != null)
                {
                    addByOneValue = Int32.Parse(parameter.ToString());
                }

                // The offset applies to the second value: with values 5 and 4 and parameter "1", 4
                // + 1 = 5 gives true. A parameter that is not an integer makes Int32.Parse throw.
                return Object.Equals((Int32)values[0], (Int32)values[1] + addByOneValue);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
