/*
 * Code-behind for the share-link dialog. It asks the view model for a link once the window loads
 * and refreshes command availability when text changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Workstation.ViewModel;
namespace Workstation.View.Dialogs
{
    public partial class GetShareLinkDialogWindow : WorkStationWindowBase
    {
        public GetShareLinkDialogWindow()
        {
            InitializeComponent();
        }

        private void GetShareLinkAfterLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as GetShareLinkDialogViewModel)?.GetShareLinkCommand.Execute(null);
        }

        /// <summary>
        /// Forces commands to re-run CanExecute, so the copy button reflects the new text.
        /// </summary>
        private void EnableCopyButton(object sender, TextChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
