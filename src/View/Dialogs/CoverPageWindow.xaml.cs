/*
 * A window whose behaviour is defined entirely in its XAML, which InitializeComponent loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for CoverPageWindow.xaml
    /// </summary>
    public partial class CoverPageWindow : WorkStationWindowBase
    {
        public CoverPageWindow()
        {
            InitializeComponent();
        }
    }
}
