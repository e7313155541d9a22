/*
 * Registers with a bridge under a name and exposes hooks for frame load start, frame load end and
 * context release.
 */
namespace Workstation.Model.Infrastructures
{
    public interface IWebBrowserHandler
    {
        string HandlerRegisterName { get; }
        IWebBrowserBridge WebBrowserBridge { get; set; }
        void RegisterToBridge(IWebBrowserBridge webBrowserBridge);
        void OnFrameLoadEnd();
        void OnFrameLoadStart();
        void OnContextReleased();
    }
}
