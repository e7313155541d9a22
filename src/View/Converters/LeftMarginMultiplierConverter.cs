/*
 * Indents a tree item by giving it a left margin of Length times the item's depth, as reported by
 * GetDepth. For example, a Length of 19 at depth 2 gives a left margin of 38. A value that is not
 * a TreeViewItem gets a zero margin.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using Workstation.View.Extensions;

namespace Workstation.View.Converters
{
    public class LeftMarginMultiplierConverter : IValueConverter
    {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as TreeViewItem;

            if (item == null)
            {
                return new Thickness(0);
            }

            return new Thickness(Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
