/*
 * Code-behind that only builds the control's XAML-defined content in its constructor and adds no
 * behavior.
 */
using System.Windows.Controls;


namespace Workstation.View.Widgets
{
    /// <summary>
    /// Interaction logic for ViewStyleUserControl.xaml
    /// </summary>
    public partial class ViewStyleUserControl : UserControl
    {
        public ViewStyleUserControl()
        {
            this.InitializeComponent();
        }
    }
}
