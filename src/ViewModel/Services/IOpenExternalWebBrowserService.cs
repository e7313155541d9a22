namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Opens links in the system browser, as opposed to the in-app browser registered as
    /// IOpenWebBrowserService.
    /// </summary>
    public interface IOpenExternalWebBrowserService : IOpenWebBrowserService
    {
    }
}
