using System.Windows;
using System.Windows.Controls;
using Workstation.Model.Domain.Consul;
using Workstation.ViewModel.Widgets;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for TopologyServicesUserControl.xaml
    /// </summary>
    public partial class TopologyServicesUserControl : UserControl {
        public TopologyServicesUserControl()
        {
            // The XAML defines this control; the code-behind only hands the service instance
            // under the pointer to the context menu before it opens.
            InitializeComponent();
        }

        // Start / Stop act on the service instance under the pointer (over the label's text the
        // source is one of its Runs, a content element).
        private void InstanceTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var source = e.OriginalSource;
            var service = ((source as FrameworkElement)?.DataContext ?? (source as FrameworkContentElement)?.DataContext) as ConsulTopologyService;
            var command = (DataContext as TopologyServicesViewModel)?.ProcessTopologyContextSubmenuCommand;
            if (command == null || !command.CanExecute(service))
            {
                e.Handled = true;
                return;
            }
            command.Execute(service);
        }
    }
}
