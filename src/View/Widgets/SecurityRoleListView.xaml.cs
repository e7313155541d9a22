/*
 * Backs a user control defined in XAML. The constructor only runs InitializeComponent, and the
 * class adds no state or handlers of its own.
 */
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
    }
}
