using System;
using System.Windows;
using System.Windows.Data;

namespace Workstation.View.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Value to return if even one of the inputed values is false. The default is Collapsed. 
        /// </summary>
        public Visibility DefaultInvisibility { get { return _defaultInvisibility; } set { _defaultInvisibility = value; } }

        private Visibility _defaultInvisibility = Visibility.Collapsed;

        /// <summary>
        ///   When the VisibleCondition='True',The Convert Value is true -> return Visible;
        ///        When the VisibleCondition='False',The Convert Value is true -> return Collapsed;
        /// </summary>
        public bool VisibleCondition { get { return _visibleCondition; } set { _visibleCondition = value; } }

        private bool _visibleCondition = true;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a bool, including null, gives DefaultInvisibility.
            Visibility result = DefaultInvisibility;

            if (value is bool && (bool)value == VisibleCondition)
            {
                result = Visibility.Visible;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null maps to the opposite of VisibleCondition; Hidden and Collapsed both map the
            // same way.
            bool result = !VisibleCondition;

            if (value == null)
            {
                return result;
            }

            // The cast throws when the value is not a Visibility.
            if ((Visibility)value == Visibility.Visible)
            {
                result = VisibleCondition;
            }

            return result;
        }
    }
}
