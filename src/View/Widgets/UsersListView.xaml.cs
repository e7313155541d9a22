/*
 * Code-behind for a users list control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    public partial class UsersListView : UserControl
    {
        public UsersListView()
        {
            InitializeComponent();
        }
    }
}
