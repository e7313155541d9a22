using System.Windows.Controls;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for UserManagementUserControl.xaml
    /// </summary>
    public partial class UserManagementUserControl : UserControl {
        public UserManagementUserControl()
        {
            // The XAML alone defines this control.
            InitializeComponent();
        }
    }
}
