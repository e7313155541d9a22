namespace Workstation.Model.Infrastructures
{
    /// <summary>
    ///  The default bridge to master page of UIFramework.
    /// </summary>
    public class DefaultWebBrowserBridge : WebBrowserBridgeBase
    {
    }
}
