/*
 * Code-behind for the VizBuilder window; it only loads the XAML markup.
 */
namespace Workstation.View
{
    public partial class VizBuilderWindow
    {
        public VizBuilderWindow()
        {
            InitializeComponent();
        }
    }
}
