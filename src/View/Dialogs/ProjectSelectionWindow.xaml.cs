/*
 * A window whose markup carries all its behaviour; the constructor only calls InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ProjectSelectionWindow.xaml
    /// </summary>
    public partial class ProjectSelectionWindow : WorkStationWindowBase
    {
        public ProjectSelectionWindow()
        {
            InitializeComponent();
        }
    }
}
