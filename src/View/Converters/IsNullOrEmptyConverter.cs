/*
 * Treats a value as empty when it is null, an empty string, a MenuDataItem collection with no
 * Visible item, or any other enumerable with no elements. Other objects count as non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Workstation.ViewModel.Services.Menu;

namespace Workstation.View.Converters
{
    public class IsNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }

            // Strings are tested before the IEnumerable branch, which they would otherwise also
            // match.
            if (value is String)
            {
                return String.Empty == value as String;
            }
            else if (typeof(IEnumerable).IsAssignableFrom(value.GetType()))
            {
                if (value is ICollection<MenuDataItem>)
                {
                    // Menu collections count as empty even when they hold items, as long as every
                    // item is hidden or collapsed.
                    return !(value as ICollection<MenuDataItem>).Any(m => m.Visibility == Visibility.Visible);
                }

                // Stops after the first element, so only one item is ever enumerated.
                foreach (var item in (IEnumerable)value)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
