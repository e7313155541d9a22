// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// the WPF and WinForms browser controls. Neither renders a page.
using System;
using System.Windows.Controls;
using CefSharp.Internals;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly BrowserStandIn _browser = new BrowserStandIn();

        /// <summary>
        /// This class declares these four events but never raises them, whereas CefSharp's control
        /// raises them as frames load, loads fail and the loading state changes.
        /// </summary>
        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();
        public IRequestHandler RequestHandler { get; set; }
        public IRenderProcessMessageHandler RenderProcessMessageHandler { get; set; }
        public IResourceHandlerFactory ResourceHandlerFactory { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IRequestContext RequestContext { get; set; }
        public string Title { get; private set; }
        public IWebBrowser WebBrowser => this;

        public void Load(string url)
        {
            _browser.LoadUrl(url);
        }

        public IBrowser GetBrowser()
        {
            return _browser;
        }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : System.Windows.Forms.Control
    {
        public IDragHandler DragHandler { get; set; }

        public event EventHandler<IsBrowserInitializedChangedEventArgs> IsBrowserInitializedChanged;
    }

    public class IsBrowserInitializedChangedEventArgs : EventArgs
    {
        public IsBrowserInitializedChangedEventArgs(bool isBrowserInitialized)
        {
            IsBrowserInitialized = isBrowserInitialized;
        }

        public bool IsBrowserInitialized { get; }
    }
}
