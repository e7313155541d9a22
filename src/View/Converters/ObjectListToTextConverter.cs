/*
 * Builds a display title for a selection of objects. A single object shows its Name, and several
 * objects show a count placed into a format string. That format string is either the binding
 * parameter or the localized MultipleObjectsTitleText, which comes from the lazily resolved
 * LocalizedConstantsService.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;

namespace Workstation.View.Converters
{
    public class ObjectListToTextConverter : IValueConverter
    {
        private ILocalizedConstantsService _localizedConstantsService;
        public ILocalizedConstantsService LocalizedConstantsService
        {
            // Resolved from ViewModelLocator on first use unless a service was assigned
            // beforehand.
            get { return _localizedConstantsService ?? (_localizedConstantsService = ViewModelLocator.LocalizedConstants); }
            set { _localizedConstantsService = value; }
        }

        /// <summary>
        /// <see cref="IValueConverter"/>
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            // Values that are not IEnumerable<object>, such as a List<int>, end up as null here
            // and return UnsetValue.
            IEnumerable<object> objects = value as IEnumerable<object>;

            if (objects != null && objects.Count() == 1)
            {
                var singleobject = objects.First();
                // A single object that implements neither interface, like an empty collection,
                // falls through to UnsetValue. A null Name becomes an empty string.
                if (singleobject is IWorkstationObject)
                    return (singleobject as IWorkstationObject).Name ?? string.Empty;
                else if (singleobject is IMSTRObject)
                    return (singleobject as IMSTRObject).Name ?? string.Empty;
            }
            else if (objects != null && objects.Count() > 1)
            {
                // A non-empty string parameter overrides the localized text and receives the count
                // as {0}, e.g. "{0} items" with 3 objects gives "3 items".
                var ret = parameter as string;
                if (!string.IsNullOrEmpty(ret))
                    return string.Format(ret, objects.Count());
                return string.Format(LocalizedConstantsService.MultipleObjectsTitleText, objects.Count());
            }
            return DependencyProperty.UnsetValue;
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
            // One-way conversion only.
            throw new NotImplementedException();
        }
        
    }
}
