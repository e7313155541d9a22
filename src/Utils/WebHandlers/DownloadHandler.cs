/*
 * Handles CefSharp downloads. Each callback first raises a matching event for subscribers, and the
 * download then proceeds behind a save dialog. When a finished file has the extension in
 * Constants.MSTRFILE_EXTENSION, a localized success popup appears; its accept action sends a
 * message asking for an editor window on that file.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Services.Local;
using Workstation.View.Services;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.Utils.WebHandlers
{
    public class DownloadHandler : IDownloadHandler
    {
        private IMessenger _messengerInstance;
        private ILocalizedConstantsService _constantsService;
        public event EventHandler<DownloadItemEventArg> OnBeforeDownloadFired;

        public event EventHandler<DownloadItemEventArg> OnDownloadUpdatedFired;

        public DownloadHandler(IMessenger messengerInstance, ILocalizedConstantsService constantsService)
        {
            this._messengerInstance = messengerInstance;
            this._constantsService = constantsService;
        }

        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            OnBeforeDownloadFired?.Invoke(this, new DownloadItemEventArg(downloadItem));

            // A callback that is already disposed cannot be continued, so nothing more is done
            // with it. Otherwise, the using block disposes it after Continue.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    // The suggested name is offered in a save dialog, where the user picks the
                    // final path.
                    callback.Continue(downloadItem.SuggestedFileName, showDialog: true);
                }
            }
        }

        /// <summary>
        /// Called when a download's status or progress information has been updated. This may be called
        /// multiple times before and after OnBeforeDownload(IWebBrowser, IBrowser, DownloadItem, IBeforeDownloadCallback).
        /// </summary>
        /// <param name="chromiumWebBrowser">the ChromiumWebBrowser control</param>
        /// <param name="browser">the browser object</param>
        /// <param name="downloadItem">The DownloadItem instance</param>
        /// <param name="callback">the callback object </param>
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            // This event is raised on every status or progress update, not only on completion.
            OnDownloadUpdatedFired?.Invoke(this, new DownloadItemEventArg(downloadItem));

            // GetExtension returns the extension with its leading dot, and == compares ordinally
            // and case-sensitively, so only an exact match triggers the popup.
            if (downloadItem.IsComplete && Path.GetExtension(downloadItem.FullPath) == Constants.MSTRFILE_EXTENSION)
            {
                // For a path ending in report followed by that extension, fileName is report.
                var fileName = Path.GetFileNameWithoutExtension(downloadItem.FullPath);
                // The path is captured, so accepting the popup opens the same downloaded file.
                Action acceptAction = () =>
                {
                    OpenDesktopEditorWindowFromFile(downloadItem.FullPath);
                };
                MessageBoxHelpers.PopupDownloadSuccess(
                string.Format(_constantsService.DownloadCompletedFormat, fileName),
                _constantsService.DownloadCompleted,
                "",
                acceptAction,
                null,
                _messengerInstance,
                null);
            }
        }

        /// <summary>
        /// Sends an editor-window request for the file inside the local project over the messenger.
        /// Whichever recipient is registered for that message type opens the window, and the
        /// completion callback does nothing.
        /// </summary>
        private void OpenDesktopEditorWindowFromFile(string fileLocation)
        {
            var createWindowMessage = new CreateDataObjectEditorWindowMessage(
                new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), fileLocation),
                (IWorkstationObject p) => { });

            _messengerInstance.Send(createWindowMessage);
        }
    }
}
