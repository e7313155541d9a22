/*
 * Stores a popup width as an attached double on any element; it has no change callback, so
 * consumers read it through GetPopupWidth or a binding.
 */
using System.Windows;

namespace Workstation.View.AttachedProperties
{
    public class WarningPopupWidthAttached
    {
        /// <summary>
        /// NaN means automatic width when bound to a Width property.
        /// </summary>
        public static DependencyProperty PopupWidthProperty =
            DependencyProperty.RegisterAttached("PopupWidth",
            typeof(double),
            typeof(WarningPopupWidthAttached),
            new UIPropertyMetadata(double.NaN));

        public static double GetPopupWidth(DependencyObject dependencyObject)
        {
            return (double)dependencyObject.GetValue(PopupWidthProperty);
        }

        public static void SetPopupWidth(DependencyObject dependencyObject, double value)
        {
            dependencyObject.SetValue(PopupWidthProperty, value);
        }
    }
}
