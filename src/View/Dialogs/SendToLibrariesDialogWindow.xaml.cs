/*
 * Code-behind for the send-to-libraries dialog. It requests a share link once the window loads,
 * refreshes command state when text changes, and keeps a popup aligned while the window moves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Workstation.ViewModel.Dialogs;

namespace Workstation.View.Dialogs
{
    public partial class SendToLibrariesDialogWindow : WorkStationWindowBase
    {
        public SendToLibrariesDialogWindow()
        {
            InitializeComponent();
        }

        private void GetShareLinkAfterLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as SendToLibrariesDialogViewModel;
            // With no view model or no source object, no link is requested.
            if (viewModel?.SourceObject == null) return;

            viewModel.GetShareLinkCommand.Execute(null);
        }

        private void EnableCopyButton(object sender, TextChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// A WPF Popup does not follow its owner window on its own. Changing HorizontalOffset
        /// briefly and then restoring it makes the popup recompute its position.
        /// </summary>
        private void UpdatePopupLocationOnWindowMove(object sender, EventArgs e)
        {
            var x = Popup.HorizontalOffset;
            Popup.HorizontalOffset = x + 0.01;
            Popup.HorizontalOffset = x;
        }
    }
}
