/*
 * Backs a XAML-defined user control. The constructor only runs InitializeComponent, and the class
 * keeps no state and defines no handlers.
 */
using System.Windows.Controls;


namespace Workstation.View.Widgets {
    /// <summary>
    /// Interaction logic for ObjectListBrowsingUserControl.xaml
    /// </summary>
    public partial class ObjectListBrowsingUserControl : UserControl {
        public ObjectListBrowsingUserControl()
        {
            InitializeComponent();
        }
    }
}
