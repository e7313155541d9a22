/*
 * Code-behind for the VLDB editor window; it only loads the XAML.
 */
namespace Workstation.View
{
    public partial class VLDBEditorWindow
    {
        public VLDBEditorWindow()
        {
            InitializeComponent();
        }
    }
}
