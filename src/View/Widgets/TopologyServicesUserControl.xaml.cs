using System.Windows.Controls;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for TopologyServicesUserControl.xaml
    /// </summary>
    public partial class TopologyServicesUserControl : UserControl {
        public TopologyServicesUserControl()
        {
            // The XAML alone defines this control.
            InitializeComponent();
        }
    }
}
