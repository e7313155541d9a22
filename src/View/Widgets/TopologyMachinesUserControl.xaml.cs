using System.Windows.Controls;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Widgets;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for TopologyMachinesUserControl.xaml
    /// </summary>
    public partial class TopologyMachinesUserControl : UserControl {
        public TopologyMachinesUserControl()
        {
            // The XAML defines this control; the code-behind only hands the topology service under
            // the pointer to the context menu before it opens.
            InitializeComponent();
        }

        // Start / Stop act on the service under the pointer, which the menu view model takes first.
        private void TreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Over the label's text the source is one of its Runs, a content element.
            var source = e.OriginalSource;
            var service = (((source as System.Windows.FrameworkElement)?.DataContext ?? (source as System.Windows.FrameworkContentElement)?.DataContext) as HierarchyWidgetCollectionDataItem<ITopologyObject>)?.DataItem as ConsulTopologyService;
            var menuViewModel = (DataContext as TopologyMachinesViewModel)?.ContextMenuViewModel;
            if (service == null || menuViewModel == null)
            {
                e.Handled = true;
                return;
            }
            menuViewModel.OpenTopologyContextSubmenuCommand.Execute(service);
        }
    }
}
