/*
 * Exposes one shared command that puts its parameter on the system clipboard and reports any
 * exception from that call through an error popup instead of letting it escape.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;
using Workstation.Model.Domain;
using Workstation.Utils;
using Workstation.ViewModel.Utils;

namespace Workstation.View.Utils
{
    public static class GlobalUICommands
    {
        private static readonly RelayCommand<object> _copyToClipboardCommand = new RelayCommand<object>(dataToCopy =>
        {
            try
            {
                // A null parameter also reaches SetDataObject and ends in the popup path.
                Clipboard.SetDataObject(dataToCopy);
            }
            catch (Exception x)
            {
                MessageBoxHelpers.PopupErrorMessage(x, Constants.COPY_TO_CLIPBOARD_FAILURE, null);
            }
        }, false);

        public static RelayCommand<object> CopyToClipboardCommand
        {
            get { return _copyToClipboardCommand; }
        }
    }
}
