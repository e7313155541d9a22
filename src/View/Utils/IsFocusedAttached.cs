/*
 * Attached bool property that gives keyboard focus to an element when its value changes from false
 * to true, so a binding can move focus.
 */
using System.Windows;

namespace Workstation.View.Utils
{
    public class IsFocusedAttached
    {
        /// <summary>
        /// A value indicating whether this element should take the focus.
        /// </summary>
        public static DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
                "IsFocused",
                typeof(bool),
                typeof(IsFocusedAttached),
                new UIPropertyMetadata(false, OnIsFocusedChanged));

        public static bool GetIsFocused(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsFocusedProperty, value);
        }

        public static void OnIsFocusedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var frameworkElement = dependencyObject as FrameworkElement;
            var newValue = (bool)dependencyPropertyChangedEventArgs.NewValue;
            var oldValue = (bool)dependencyPropertyChangedEventArgs.OldValue;

            // Only a false-to-true change focuses, and only if the element is not already focused.
            // Setting false never removes focus, and focusing again needs the value reset to false
            // first, since setting true twice raises no change.
            if (newValue && !oldValue && !frameworkElement.IsFocused)
            {
                frameworkElement.Focus();
            }
        }
    }
}
