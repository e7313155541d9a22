using System.Windows.Controls;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for UserManagementUserControl.xaml
    /// </summary>
    public partial class UserManagementUserControl : UserControl {
        public UserManagementUserControl()
        {
            InitializeComponent();
        }

        // The menu view model builds the user, group or role menu for the current selection first.
        private void UserControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ((DataContext as UserManagementCtrlViewModel)?.ContextMenuViewModel as WorkstationMenuItemViewModel)?.OpenUserManagementContextSubmenuCommand.Execute(null);
        }
    }
}
