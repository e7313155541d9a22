/*
 * Code-behind for the smart folders control. It builds the XAML content and adds three bindable
 * brushes with white, black and dark gray defaults, which no code in this class reads. It also
 * provides SetContextMenuTarget, an event handler that anchors a button's context menu directly
 * below that button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for SmartFoldersUserControl.xaml
    /// </summary>
    public partial class SmartFoldersUserControl : UserControl
    {
        /// <summary>
        /// Each default brush is created once, when the property is registered, so every instance
        /// that leaves the property unset shares that same brush object.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register(
                "SelectedBackground",
                typeof(Brush),
                typeof(SmartFoldersUserControl),
                new PropertyMetadata(new SolidColorBrush(Colors.White))
                );

        public static readonly DependencyProperty SelectedForegroundProperty =
            DependencyProperty.Register(
                "SelectedForeground",
                typeof(Brush),
                typeof(SmartFoldersUserControl),
                new PropertyMetadata(new SolidColorBrush(Colors.Black))
                );

        public static readonly DependencyProperty DisabledColorProperty =
            DependencyProperty.Register(
                "DisabledColor",
                typeof(Brush),
                typeof(SmartFoldersUserControl),
                new PropertyMetadata(new SolidColorBrush(Colors.DarkGray))
                );

        public Brush SelectedBackground
        {
            get
            {
                return (Brush)GetValue(SelectedBackgroundProperty);
            }
            set
            {
                SetValue(SelectedBackgroundProperty, value);
            }
        }

        public Brush SelectedForeground
        {
            get
            {
                return (Brush)GetValue(SelectedForegroundProperty);
            }
            set
            {
                SetValue(SelectedForegroundProperty, value);
            }
        }

        public Brush DisabledColor
        {
            get
            {
                return (Brush)GetValue(DisabledColorProperty);
            }
            set
            {
                SetValue(DisabledColorProperty, value);
            }
        }


        public SmartFoldersUserControl()
        {
            this.InitializeComponent();
        }


        // Uncertain that this is a good approach. The issue it fixes is that the
        // context menu was otherwise opening up at the mouse, which is not
        // matching with the 3-dot buttons being used to access the context menu.
        private void SetContextMenuTarget(object sender, RoutedEventArgs e)
        {
            // The as-cast and the null-conditional check make the handler do nothing when the
            // sender is not a button or is a button without a context menu.
            var button = sender as Button;

            if (button?.ContextMenu != null)
            {
                // Anchoring to the button with Bottom placement puts the menu along the button's
                // lower edge instead of at the mouse pointer. Both values are set each time the
                // handler runs, so the menu always follows the button that raised the event.
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }
        }
    }
}
