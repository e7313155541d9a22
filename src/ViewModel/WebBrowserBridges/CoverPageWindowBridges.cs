/*
 * Declares two matching cover page window contracts, a handler and a service provider, with the
 * same members except that the provider's SaveChanges is awaitable.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows;
using Workstation.Model.DTO.Rest;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface ICoverPageWindowHandler
    {
        string GetOriginalUrl();
        string GetBaseUrl();
        void SaveChanges(string coverPageUrl);
        void CancelWindow();
    }

    public interface ICoverPageWindowServiceProvider
    {
        string GetOriginalUrl();

        string GetBaseUrl();

        Task SaveChanges(string coverPageUrl);

        void CancelWindow();
    }
}
