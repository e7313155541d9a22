/*
 * Declares two ways to open an external URL: a bool-returning call and an awaitable call that also
 * takes an EnvironmentDTO. It also declares a reachability check for a Uri.
 */
using System;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Domain.Local;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;

namespace Workstation.ViewModel.Services
{
    public interface IOpenWebBrowserService 
    {
        bool OpenWebBrowser(string externalURL, bool isRequiredToConfirm = false, string parentWindowId = null, string additionalInformation = null);
        
        Task<bool> OpenWebBrowser(EnvironmentDTO environment, string externalURL, bool isRequiredToConfirm = false, string parentWindowId = null, string browserTitle = null);

        bool IsUriConnectible(Uri uri);
    }
}
