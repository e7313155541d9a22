using System.Windows.Controls;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for TopologyMachinesUserControl.xaml
    /// </summary>
    public partial class TopologyMachinesUserControl : UserControl {
        public TopologyMachinesUserControl()
        {
            // The XAML alone defines this control.
            InitializeComponent();
        }
    }
}
