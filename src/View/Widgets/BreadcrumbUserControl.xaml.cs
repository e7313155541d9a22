/*
 * Code-behind for a breadcrumb control that only initializes its XAML-defined content.
 */
using System.Windows.Controls;

namespace Workstation.View.Widgets
{
    public partial class BreadcrumbUserControl : UserControl
    {
        public BreadcrumbUserControl()
        {
            InitializeComponent();
        }
    }
}
