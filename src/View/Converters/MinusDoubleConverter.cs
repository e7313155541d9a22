/*
 * Subtracts between a bound double and the numeric converter parameter, clamping negative results
 * to zero and returning the input unchanged when conversion fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Common.Logging;

namespace Workstation.View.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    public class MinusDoubleConverter : IValueConverter
    {
        private static ILog _logger;

        public MinusDoubleConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        public bool IsParameterAsSubtrahend { get; set; }

        /// <summary>
        /// Converts a double value to minus a parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return value;
            }

            try
            {
                var minuend = (double)value;

                // Parsed with the thread's current culture; a value that isn't a boxed double
                // fails the cast above and lands in the catch block.
                var subtrahend = double.Parse(parameter.ToString());

                // When true the operands swap, computing parameter minus value.
                if (IsParameterAsSubtrahend)
                {
                    var temp = minuend;
                    minuend = subtrahend;
                    subtrahend = temp;
                }

                var difference = minuend - subtrahend;

                // Value 100 with parameter "30" gives 70; with the swap it is 30 - 100 = -70,
                // returned as 0.
                if (difference < 0)
                {
                    return 0d;
                }

                return difference;
            }
            catch (Exception e)
            {
                _logger.Error("Failed to get a double by minus operation.", e);
                return value;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
