/*
 * Holds a JS instance name and takes a write-only CefSharp browser reference.
 */
using CefSharp;

namespace Workstation.Model.Infrastructures
{
    public interface IWebBrowserExecuter
    {
        string JSInstanceName { get; set; }
        IWebBrowser WebBrowser { set; }
    }
}
