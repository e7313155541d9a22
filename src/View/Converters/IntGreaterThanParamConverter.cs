/*
 * Tests whether a bound int is strictly greater than the integer in the converter parameter, or
 * greater than 0 when no parameter is given. Null and non-int values give false.
 */
using System;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntGreaterThanParamConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value is int)
                {
                    var number = (int)value;

                    int number2;
                    if (parameter == null)
                    {
                        number2 = 0;
                    }
                    else
                    {
                        // The parameter is parsed from its ToString text, so both "2" and a boxed
                        // 2 work. For value 3 and parameter "2", the result is true; for value 2,
                        // it is false. Non-numeric text throws.
                        number2 = Int32.Parse(parameter.ToString());
                    }

                    if (number > number2)
                        return true;
                    else
                        return false;
                }
                return false;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
