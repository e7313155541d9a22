using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Classes;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for SecurityRoleListView.xaml
    /// </summary>
    public partial class SecurityRoleListView : UserControl
    {
        public SecurityRoleListView()
        {
            InitializeComponent();
        }

        // Tells the menus which users or roles are selected.
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as Workstation.ViewModel.Widgets.UserManagementCtrlViewModel)?.SelectionChangedCommand.Execute(((ListBox)sender).SelectedItems);
        }
    }
}
