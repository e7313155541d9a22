/*
 * Gives a control keyboard focus when it loads and, for text boxes and password boxes, selects all
 * their content so typing replaces it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Workstation.View.AttachedBehaviors
{
    public class AutoFocusControlBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // Loaded can fire again whenever the control re-enters the visual tree, so focus and
            // selection are reapplied each time.
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;
        }

        private void OnAssociatedObjectLoaded(object s, RoutedEventArgs e)
        {
            AssociatedObject.Focus();

            if (AssociatedObject is TextBoxBase)
            {
                (AssociatedObject as TextBoxBase).SelectAll();
            }
            else if (AssociatedObject is PasswordBox)
            {
                (AssociatedObject as PasswordBox).SelectAll();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
        }
    }
}
