using System;
using System.Threading.Tasks;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Services.Widgets
{
    /// <summary>
    /// Opens links in the program's own browser window, through the CreateBrowserWindowMessage
    /// the window service handles; optionally after a confirmation box.
    /// </summary>
    public class OpenInternalWebBrowserService : IOpenWebBrowserService
    {
        private ILog _logger;
        private IMessenger _messenger;
        private ILocalizedConstantsService _localizedConstantsService;

        public OpenInternalWebBrowserService(IMessenger messenger, ILocalizedConstantsService localizedConstantsService)
        {
            _messenger = messenger;
            _localizedConstantsService = localizedConstantsService;
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Returns false for a link that is not a valid address, after showing an error box. With
        /// confirmation the window opens later, only if the user picks OK.
        /// </summary>
        public bool OpenWebBrowser(string externalURL, bool isRequiredToConfirm = false,
            string parentWindowId = null, string additionalInformation = null)
        {
            return OpenBrowserWindow(null, externalURL, isRequiredToConfirm, parentWindowId, additionalInformation, null);
        }

        /// <summary>
        /// The environment goes to the browser window, which signs in to it with its own session.
        /// </summary>
        public Task<bool> OpenWebBrowser(EnvironmentDTO environment, string externalURL,
            bool isRequiredToConfirm = false, string parentWindowId = null,
            string browserTitle = null)
        {
            return Task.FromResult(OpenBrowserWindow(environment, externalURL, isRequiredToConfirm, parentWindowId, null, browserTitle));
        }

        public virtual bool IsUriConnectible(Uri uri)
        {
            return uri.IsConnectible();
        }

        private bool OpenBrowserWindow(EnvironmentDTO environment, string externalURL, bool isRequiredToConfirm,
            string parentWindowId, string additionalInformation, string browserTitle)
        {
            if (string.IsNullOrEmpty(externalURL) || !externalURL.IsValidUri())
            {
                _logger.Error($"The open internal web browser failed, because uri ({externalURL}) is invalid.");
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.OPEN_EXTERNAL_INVALID_URL_FAILED, parentWindowId, _messenger,
                    string.IsNullOrEmpty(externalURL) ? _localizedConstantsService.INVALID_EMPTY_URL_ERROR : externalURL, _localizedConstantsService);
                return false;
            }

            var browserWindowRequest = new CreateBrowserWindowMessage
            {
                AddressToOpen = new Uri(externalURL),
                EnvironmentDto = environment,
                BrowserTitle = browserTitle ?? string.Empty
            };

            if (isRequiredToConfirm)
            {
                MessageBoxHelpers.PopupOpenExternalAppConfirmation(additionalInformation ?? externalURL, parentWindowId, result =>
                {
                    if (result == WorkstationMessageBoxResult.OK)
                    {
                        _messenger.Send(browserWindowRequest);
                    }
                }, _messenger, _localizedConstantsService);
            }
            else
            {
                _messenger.Send(browserWindowRequest);
            }
            return true;
        }
    }
}
