/*
 * Event data pairing a browser control, a browser and a frame for JavaScript context events. The
 * values are stored as given, without null checks, and cannot change afterwards.
 */
using CefSharp;
using System;

namespace Workstation.Utils.WebHandlers
{
    public class OnContextChangeEventArgs : EventArgs
    {
        public OnContextChangeEventArgs(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            this.BrowserControl = browserControl;
            this.Browser = browser;
            this.Frame = frame;
        }

        public IWebBrowser BrowserControl { get; private set; }
        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
    }
}
