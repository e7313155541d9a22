/*
 * Code-behind that only builds the control's XAML-defined content through InitializeComponent,
 * with no behavior of its own.
 */
using System.Windows.Controls;


namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for NavigationUserControl.xaml
    /// </summary>
    public partial class NavigationUserControl : UserControl
    {
        public NavigationUserControl()
        {
            this.InitializeComponent();
        }
    }
}
