/*
 * Divides a bound double by the numeric converter parameter, returning the input unchanged
 * whenever the division can't be done.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Common.Logging;

namespace Workstation.View.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    public class DivideDoubleConverter : IValueConverter
    {
        /// <summary>
        /// A static logger, reassigned by each new instance's constructor.
        /// </summary>
        private static ILog _logger;

        public DivideDoubleConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Converts a double value by dividing a parameter as a divisor.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return value;
            }

            try
            {
                // The value must be a boxed double; a boxed int throws InvalidCastException and
                // ends in the catch block.
                var dividend = (double)value;
                // Parsed with the thread's current culture; value 300 with parameter "2" gives
                // 150.
                var divisor = double.Parse(parameter.ToString());

                // A zero divisor only logs a warning and returns the dividend, so 300 stays 300.
                if (divisor == 0)
                {
                    _logger.Warn("A zero divisor is ignored when do Divide Convert");
                    return dividend;
                }

                var quotient = dividend / divisor;

                return quotient;
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get a double by divide operation.", e);
                return value;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
