/*
 * Provides a search box with a watermark, a reset button and bindable search state. The watermark
 * label is shown or hidden from the text box's own text length on every change. The reset button
 * clears nothing itself. It raises the bubbling OnClearText routed event so that an ancestor can
 * handle the clearing. The text, keywords, search command and button flag are dependency
 * properties, so the XAML and hosts can bind them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for SearchBoxUserControl.xaml
    /// </summary>
    public partial class SearchBoxUserControl : UserControl
    {
        /// <summary>
        /// Bubbling means the event travels from this control up through its ancestors. Any parent
        /// element can therefore handle a clear request without a direct reference to the control.
        /// </summary>
        public static readonly RoutedEvent OnClearTextEvent =
            EventManager.RegisterRoutedEvent("OnClearText", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(SearchBoxUserControl));

        /// <summary>
        /// Attaches handlers through AddHandler and RemoveHandler on the routed event. C#
        /// subscribers and XAML-declared handlers therefore share the same routing.
        /// </summary>
        public event RoutedEventHandler OnClearText
        {
            add { AddHandler(OnClearTextEvent, value); }
            remove { RemoveHandler(OnClearTextEvent, value); }
        }

        /// <summary>
        /// Holds a bool despite its name, and defaults to false, so the search button starts out
        /// off.
        /// </summary>
        public static readonly DependencyProperty SearchButtonVisibilityProperty =
            DependencyProperty.Register(
                "SearchButtonVisibility",
                typeof(bool),
                typeof(SearchBoxUserControl),
                new PropertyMetadata(false)
                );

        public static readonly DependencyProperty SearchBoxTextProperty =
                     DependencyProperty.Register(
                                   "SearchBoxText",
                                   typeof(string),
                                   typeof(SearchBoxUserControl),
                                   new PropertyMetadata(null)
                                   );

        /// <summary>
        /// Defaults to null. With no command bound, nothing runs the search from this control.
        /// </summary>
        public static readonly DependencyProperty SearchCommandProperty =
                  DependencyProperty.Register(
                                "SearchCommand",
                                typeof(ICommand),
                                typeof(SearchBoxUserControl),
                                new PropertyMetadata(null)
                                );

        public static readonly DependencyProperty SearchKeyWordsProperty =
                     DependencyProperty.Register(
                                   "SearchKeyWords",
                                   typeof(string),
                                   typeof(SearchBoxUserControl),
                                   new PropertyMetadata(null)
                                   );


        public SearchBoxUserControl()
        {
            InitializeComponent();
        }

        public bool SearchButtonVisibility
        {
            get
            {
                return (bool)GetValue(SearchButtonVisibilityProperty);
            }
            set
            {
                SetValue(SearchButtonVisibilityProperty, value);
            }
        }

        public string SearchBoxText
        {
            get
            {
                return (string)GetValue(SearchBoxTextProperty);
            }
            set
            {
                SetValue(SearchBoxTextProperty, value);
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return (ICommand)GetValue(SearchCommandProperty);
            }
            set
            {
                SetValue(SearchCommandProperty, value);
            }
        }

        public string SearchKeyWords
        {
            get
            {
                return (string)GetValue(SearchKeyWordsProperty);
            }
            set
            {
                SetValue(SearchKeyWordsProperty, value);
            }
        }

        /// <summary>
        /// Hides the watermark as soon as any character is present and shows it again once the box
        /// is empty. For example, typing "a" gives a length of 1 and collapses the label, and
        /// deleting it gives 0 and shows the label again. The handler reads the inner TextBox's
        /// Text, not the SearchBoxText property.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchTextBox.Text.Length > 0)
                WaterMarkLabel.Visibility = Visibility.Collapsed;
            else
                WaterMarkLabel.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Only announces the request. The text is left for a handler of OnClearText to reset, so
        /// with no handler attached the click changes nothing.
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // The arguments name OnClearTextEvent, so the event routes to the handlers registered
            // for OnClearText.
            var newEventArgs = new RoutedEventArgs(OnClearTextEvent);
            RaiseEvent(newEventArgs);

        }

    }

}
