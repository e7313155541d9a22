using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;

namespace Workstation.View.Converters
{
    /// <summary>
    /// Converter used for converting DateTime objects to the according culture specific date
    /// </summary>
    public class LocalizeDateTimeConverter : IValueConverter
    {
        private IGlobalizationService _service;

        /// <summary>
        /// Resolved through the service locator on each read; overridable so a subclass can supply
        /// its own service.
        /// </summary>
        protected virtual IGlobalizationService _globalizationservice => ViewModelLocator.WorkstationServiceLocator.GetInstance<IGlobalizationService>();

        /// <summary>
        /// Lazily caches the resolved service on first use, so the locator is only asked until a
        /// non-null service comes back.
        /// </summary>
        private IGlobalizationService Service
        {
            get
            {
                if (_service == null)
                {
                    _service = _globalizationservice;
                }
                return _service;
            }
            set
            {
                if (_service != value)
                    _service = value;
            }
        }

        /// <summary>
        /// Converts the given DateTime object to a localized string representation
        /// </summary>
        /// <param name="value">Must be a valid dateTime object</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">The format string ("{0:d}" by default)</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-DateTime input yields UnsetValue, letting the binding fall back to its default.
            if (value == null || !(value is DateTime))
                return DependencyProperty.UnsetValue;

            // Any non-string parameter is ignored and the short date pattern is used.
            if (parameter == null || !(parameter is string))
                parameter = "{0:d}";

            // Formats with the service's NumberLocale, not the binding's culture argument.
            return string.Format(Service.NumberLocale, (string)parameter, (DateTime)value);
        }

        /// <summary>
        /// <see cref="IValueConverter"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
