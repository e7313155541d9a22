using System.Windows;
using System.Windows.Controls;
using Workstation.ViewModel.Dialogs;

namespace Workstation.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ProjectSelectionWindow.xaml
    /// </summary>
    public partial class ProjectSelectionWindow : WorkStationWindowBase
    {
        /// <summary>
        /// Only loads the XAML layout and bottom buttons.
        /// </summary>
        public ProjectSelectionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ticks every listed project; each change re-checks whether Continue can run.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            ((ProjectSelectionDialogViewModel)DataContext).DisplayedProjects.ForEach(p => p.IsSelected = true);
        }
    }
}
