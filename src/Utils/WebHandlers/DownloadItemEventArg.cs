/*
 * Event data carrying one non-null DownloadItem that is fixed at construction.
 */
using CefSharp;
using System;

namespace Workstation.Utils.WebHandlers
{
    public class DownloadItemEventArg : EventArgs
    {
        public DownloadItemEventArg(DownloadItem downloadItem)
        {
            if (downloadItem == null)
            {
                // Null is rejected immediately, without a parameter name.
                throw new ArgumentNullException();
            }
            DownloadItem = downloadItem;
        }

        public DownloadItem DownloadItem { get; private set; }
    }
}
