/*
 * Computes the Name column width as the list's total width minus the number in the parameter,
 * clamped to between MinHeaderWidth and MaxHeaderWidth.
 */
using System;
using System.Windows.Data;
using Common.Logging;

namespace Workstation.View.Converters
{
    [ValueConversion(typeof(Enum), typeof(String))]
    public class NameHeaderWidthConverter : IValueConverter
    {
        public NameHeaderWidthConverter()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        private static ILog _logger;

        private double _minHeaderWidth = 198;

        public double MinHeaderWidth
        {
            get { return _minHeaderWidth; }
            set { _minHeaderWidth = value; }
        }

        private double _maxHeaderWidth = 350;

        public double MaxHeaderWidth
        {
            get { return _maxHeaderWidth; }
            set { _maxHeaderWidth = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no width or no parameter, the input is passed back unchanged.
            if (value == null || parameter == null)
            {
                return value;
            }

            try
            {
                var totalListViewWidth = (System.Double)value;
                var extraWidthToRemove = Double.Parse(parameter.ToString());
                // With the defaults of 198 and 350: 600 - 100 = 500 is capped to 350, 250 - 100 =
                // 150 is raised to 198, and 400 - 100 = 300 is kept.
                var remainingHeaderWidth = totalListViewWidth - extraWidthToRemove;

                if (remainingHeaderWidth < MinHeaderWidth)
                {
                    return MinHeaderWidth;
                }

                if (remainingHeaderWidth > MaxHeaderWidth)
                {
                    return MaxHeaderWidth;
                }

                return remainingHeaderWidth;
            }
            catch (Exception ex)
            {
                // Catches a value that is not a double or a parameter that will not parse. The
                // error is logged and the original value is returned instead of a width.
                _logger.Error("Failed to get Name Header width by minus operation.", ex);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // passing back values should not apply
            return value;
        }
    }
}
