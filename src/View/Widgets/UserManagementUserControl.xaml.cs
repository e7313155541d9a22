using System.Windows.Controls;
using System.Windows.Input;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for UserManagementUserControl.xaml
    /// </summary>
    public partial class UserManagementUserControl : UserControl {
        public UserManagementUserControl()
        {
            // The XAML defines this control; the code-behind only selects a node on right-click.
            InitializeComponent();
        }

        /// <summary>
        /// A tree does not select on right-click, and the menu acts on the selected user or group, so the node
        /// under the pointer is selected before the menu opens. Marked handled, so the parent nodes it bubbles
        /// to next are not selected instead.
        /// </summary>
        private void SelectTreeViewItemOnRightClick(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)sender).IsSelected = true;
            e.Handled = true;
        }
    }
}
