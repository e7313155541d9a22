using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for SearchBoxUserControl.xaml
    /// </summary>
    public partial class SearchBoxUserControl : UserControl
    {
        /// <summary>
        /// A bubbling routed event lets any ancestor handle the clear request without holding a
        /// reference to this control.
        /// </summary>
        public static readonly RoutedEvent OnClearTextEvent =
            EventManager.RegisterRoutedEvent("OnClearText", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SearchBoxUserControl));

        public event RoutedEventHandler OnClearText
        {
            add { AddHandler(OnClearTextEvent, value); }
            remove { RemoveHandler(OnClearTextEvent, value); }
        }

        public SearchBoxUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the watermark whenever any text is present, including whitespace only. An empty
        /// box shows it again.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchTextBox.Text.Length > 0)
                WaterMarkLabel.Visibility = Visibility.Collapsed;
            else
                WaterMarkLabel.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// This only raises OnClearText and does not empty the text box itself, so clearing is left
        /// to whoever handles the event.
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            var newEventArgs = new RoutedEventArgs(OnClearTextEvent);
            RaiseEvent(newEventArgs);

        }

    }

}
