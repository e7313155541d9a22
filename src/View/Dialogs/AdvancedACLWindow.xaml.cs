/*
 * Code-behind for the advanced ACL dialog, which only loads its XAML.
 */
using System.Windows;

namespace Workstation.View.Dialogs
{
    public partial class AdvancedACLWindow : WorkStationWindowBase
    {
        public AdvancedACLWindow()
        {
            InitializeComponent();
        }
    }
}
