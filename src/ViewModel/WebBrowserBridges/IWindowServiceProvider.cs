/*
 * Declares a single read-write Title string for a window.
 */
namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface IWindowServiceProvider
    {
        string Title { get; set; }
    }
}
