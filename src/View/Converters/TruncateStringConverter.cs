/*
 * Shortens a bound string to a maximum length through the TruncateString extension, using
 * DefaultMaxLength (25) unless the parameter supplies another limit; other values pass through
 * untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Common.Logging;
using Workstation.Utils;

namespace Workstation.View.Converters
{
    public class TruncateStringConverter : IValueConverter
    {
        public int DefaultMaxLength { get; set; } = 25;

        private ILog _logger;

        public TruncateStringConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter only processes strings
            if (value == null || !(value is string))
            {
                return value;
            }

            int maxLength = DefaultMaxLength;

            if (parameter != null)
            {
                // The parameter can be used to customize the number of characters to display
                try
                {
                    // Convert.ToInt32 accepts an int or numeric text such as "40"; anything else
                    // is logged at debug level and the default is kept.
                    maxLength = System.Convert.ToInt32(parameter);
                }
                catch (Exception e)
                {
                    _logger.Debug("Convert parameter is not a valid integer", e);
                }
            }

            return (value as string).TruncateString(maxLength);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so the converter suits only one-way bindings.
            throw new NotImplementedException();
        }
    }
}
