/*
 * Wraps a CefSharp IWebBrowser: handlers register under a name for async calls, typed executers
 * are fetched, and pages load or refresh.
 */
using CefSharp;

namespace Workstation.Model.Infrastructures
{
    public interface IWebBrowserBridge
    {
        void RegisterAsyncHandler(string handlerName, IWebBrowserHandler handler);
        T GetWebBrowserExecuter<T>() where T : IWebBrowserExecuter;

        IWebBrowser WebBrowser { get; set; }
        void LoadUrl(string url);
        string WindowId { get; }
        void Refresh();
        bool IsHandlerInitialized<T>();
    }
}
