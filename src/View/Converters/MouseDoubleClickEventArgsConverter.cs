/*
 * Passes the command parameter on only when a double-click started inside a ListBoxItem. Clicks
 * elsewhere, such as on empty list space, yield null.
 */
using System;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Converters
{
    public class MouseDoubleClickEventArgsConverter : IEventArgsConverter
    {
        public object Convert(object sender, object parameter)
        {
            if (sender == null || parameter == null)
            {
                return null;
            }

            // The first argument holds the event args, and the cast throws if they are not
            // MouseButtonEventArgs.
            var depObj = ((MouseButtonEventArgs)sender).OriginalSource as DependencyObject;

            if (depObj != null && ItemsControl.ContainerFromElement(null, depObj) is ListBoxItem)
            {
                return parameter;
            }

            return null;
        }
    }
}
