/*
 * Code-behind for a browser window that applies the base window's default size once its XAML has
 * loaded.
 */
using System.Windows;

namespace Workstation.View
{
    /// <summary>
    /// Interaction logic for BrowserWindow.xaml
    /// </summary>
    public partial class BrowserWindow : WorkStationWindowBase
    {
        public BrowserWindow()
        {
            InitializeComponent();
            SetDefaultWindowSize();
        }
    }
}
