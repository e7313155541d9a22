/*
 * Backs a user control defined in XAML. Construction only loads the markup via
 * InitializeComponent, and the class keeps no state.
 */
using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for TopologyUserControl.xaml
    /// </summary>
    public partial class TopologyUserControl : UserControl
    {
        public TopologyUserControl()
        {
            InitializeComponent();
        }
    }
}
