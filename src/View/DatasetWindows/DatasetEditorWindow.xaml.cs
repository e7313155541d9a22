/*
 * Builds the dataset editor window from its markup, sizes it, then places its top-left corner a
 * tenth of the way into the desktop work area.
 */
using System.Windows;

namespace Workstation.View.DatasetWindows
{
    public partial class DatasetEditorWindow
    {
        public DatasetEditorWindow()
        {
            InitializeComponent();
            SetDefaultWindowSize();
            SetDefaultDIWindowPosition();
        }

        private void SetDefaultDIWindowPosition()
        {
            // WorkArea excludes the taskbar, so on a 1920x1040 work area the window lands at (192,
            // 104).
            Left = SystemParameters.WorkArea.Width * 0.1;
            Top = SystemParameters.WorkArea.Height * 0.1;
        }
    }
}
