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
        /// Despite its name, this is a bool with default false, not a Visibility value.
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

        public static readonly DependencyProperty SearchCommandProperty =
                  DependencyProperty.Register(
                                "SearchCommand",
                                typeof(ICommand),
                                typeof(SearchBoxUserControl),
                                new PropertyMetadata(null)
                                );

        /// <summary>
        /// SearchKeyWords and SearchBoxText are separate properties; nothing here copies one into
        /// the other.
        /// </summary>
        public static readonly DependencyProperty SearchKeyWordsProperty =
                     DependencyProperty.Register(
                                   "SearchKeyWords",
                                   typeof(string),
                                   typeof(SearchBoxUserControl),
                                   new PropertyMetadata(null)
                                   );


        public SearchBoxUserControl()
        {
            this.InitializeComponent();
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
    }
}
