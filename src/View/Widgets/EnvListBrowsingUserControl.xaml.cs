/*
 * Backs a user control whose content is defined entirely in XAML. The constructor only calls
 * InitializeComponent to build that element tree, and the class adds no state or handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Workstation.ViewModel;

namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for EnvListBrowsingUserControl.xaml
    /// </summary>
    public partial class EnvListBrowsingUserControl : UserControl
    {
        public EnvListBrowsingUserControl()
        {
            InitializeComponent();
        }
    }
}
