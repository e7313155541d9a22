/*
 * Backs a user control defined in XAML. Construction just loads the markup through
 * InitializeComponent, and the class adds no properties or handlers.
 */
using System.Windows.Controls;
using Workstation.ViewModel;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for ObjectIconBrowsingUserControl.xaml
    /// </summary>
    public partial class ObjectIconBrowsingUserControl : UserControl {
        public ObjectIconBrowsingUserControl()
        {
            InitializeComponent();
        }
    }
}
