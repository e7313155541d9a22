/*
 * Exposes the state of a search results popup as dependency properties so that a host and the XAML
 * can bind to it. The state covers the search text and keywords, whether a search button shows,
 * one or several selected users or groups, and the text shown when nothing matches. No code here
 * reacts to changes. Each wrapper only forwards to GetValue and SetValue, so all behaviour comes
 * from bindings in the markup.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Workstation.Model.DTO.UserManagement;
using Workstation.Utils;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for SearchBoxPopupResultsUserControl.xaml
    /// </summary>
    public partial class SearchBoxPopupResultsUserControl : UserControl
    {
        /// <summary>
        /// Defaults to false, so the search button stays hidden unless a host sets or binds it to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsSearchButtonVisibleProperty = DependencyProperty.Register("IsSearchButtonVisible", typeof(bool), typeof(SearchBoxPopupResultsUserControl), new PropertyMetadata(false));

        

        public static readonly DependencyProperty SearchBoxTextProperty = DependencyProperty.Register("SearchBoxText", typeof(string), typeof(SearchBoxPopupResultsUserControl));

        /// <summary>
        /// Holds a single selected user or group. Its default is null, and it is kept separate from
        /// the collection below, which holds several.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectGroupProperty = DependencyProperty.Register("SelectedObjectGroup", typeof(IUserOrUserGroupDTO), typeof(SearchBoxPopupResultsUserControl));
        /// <summary>
        /// Carries a multi-selection as an ObservableCollection, so bound lists see items added or
        /// removed without the property itself being replaced.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectGroupsProperty = DependencyProperty.Register("SelectedObjectGroups", typeof(ObservableCollection<IUserOrUserGroupDTO>), typeof(SearchBoxPopupResultsUserControl));
        public static readonly DependencyProperty SearchKeyWordsProperty = DependencyProperty.Register("SearchKeyWords", typeof(string), typeof(SearchBoxPopupResultsUserControl));

        /// <summary>
        /// Takes its default from Constants.NoUsersFoundText. A host only needs to set this
        /// property when the empty message should say something else.
        /// </summary>
        public static readonly DependencyProperty EmptyResultsTextProperty = DependencyProperty.Register("EmptyResultsText", typeof(string), typeof(SearchBoxPopupResultsUserControl), new UIPropertyMetadata( Constants.NoUsersFoundText ) );

        public SearchBoxPopupResultsUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads back as false when unset, because of the registered default.
        /// </summary>
        public bool IsSearchButtonVisible
        {
            get { return (bool)GetValue(IsSearchButtonVisibleProperty); }
            set { SetValue(IsSearchButtonVisibleProperty, value); }
        }


        public string SearchBoxText
        {
            get { return (string)GetValue(SearchBoxTextProperty); }
            set { SetValue(SearchBoxTextProperty, value); }
        }

        public IUserOrUserGroupDTO SelectedObjectGroup
        {
            get { return (IUserOrUserGroupDTO)GetValue(SelectedObjectGroupProperty); }
            set { SetValue(SelectedObjectGroupProperty, value); }
        }

        public ObservableCollection<IUserOrUserGroupDTO> SelectedObjectGroups
        {
            get { return (ObservableCollection<IUserOrUserGroupDTO>)GetValue(SelectedObjectGroupsProperty); }
            set { SetValue(SelectedObjectGroupsProperty, value); }
        }


        public string SearchKeyWords
        {
            get { return (string)GetValue(SearchKeyWordsProperty); }
            set { SetValue(SearchKeyWordsProperty, value); }
        }

        public string EmptyResultsText
        {
            get { return (string)GetValue(EmptyResultsTextProperty); }
            set { SetValue(EmptyResultsTextProperty, value); }
        }
    }
}
