/*
 * Opens URLs in the system's external browser by starting a process with the URL as the file name.
 * The string overload rejects an empty URL by logging it and sending a CreateMessageBoxMessage
 * through the messenger. Otherwise it either starts the browser directly or asks for confirmation
 * through MessageBoxHelpers and starts it only when the user answers OK. The environment overload
 * first tries to add an identity token from the REST service as an idToken query value, then hands
 * the result to the string overload.
 */
using Common.Logging;
using Workstation.Model.DTO;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Utils;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Net.Http;

namespace Workstation.ViewModel.Services.Widgets
{
    public class OpenExternalWebBrowserService : IOpenExternalWebBrowserService, IOpenWebBrowserService
    {
        private ILog _logger;
        private IMessenger _messenger;
        private IRestService _restService;
        private ILocalizedConstantsService _localizedConstantsService;

        public OpenExternalWebBrowserService(IMessenger messenger, IRestService restService, ILocalizedConstantsService localizedConstantsService)
        {
            _messenger = messenger;
            _localizedConstantsService = localizedConstantsService;
            _logger = LogManager.GetLogger(GetType().FullName);
            _restService = restService;
        }

        /// <summary>
        /// Returns false only for a null or empty URL. True means the request was accepted; with
        /// confirmation it is returned before the user answers, so it does not tell whether the
        /// browser was opened.
        /// </summary>
        public bool OpenWebBrowser(string externalURL, bool isRequiredToConfirm = false, 
            string parentWindowId = null, string additionalInformation = null)
        {

            if (string.IsNullOrEmpty(externalURL))
            {
                _logger.Error("The open external web browser failed, because empty uri is invalid.");
                CreateMessageBoxMessage createMessageBoxMessage = new CreateMessageBoxMessage(
                   parentWindowId,
                   message: _localizedConstantsService.OPEN_EXTERNAL_INVALID_URL_FAILED,
                   messageboxButton: Enums.WorkstationMessageBoxButton.OK,
                   icon: System.Windows.MessageBoxImage.Stop,
                   defaultResult: WorkstationMessageBoxResult.None,
                   defaultButton: WorkstationMessageBoxResult.OK);

                createMessageBoxMessage.AdditionalInformation = _localizedConstantsService.INVALID_EMPTY_URL_ERROR;

                _messenger.Send(createMessageBoxMessage);
                return false;
            }

            if (isRequiredToConfirm)
            {
                // The confirmation text defaults to the URL itself when no other text is given.
                if (string.IsNullOrEmpty(additionalInformation))
                    additionalInformation = externalURL;

                Action<WorkstationMessageBoxResult> callBackAction = (result) =>
                {
                    if (result == WorkstationMessageBoxResult.OK)
                    {
                        OpenExternalWebBrowser(externalURL);
                    }
                };

                MessageBoxHelpers.PopupOpenExternalAppConfirmation(additionalInformation, parentWindowId, callBackAction, _messenger, _localizedConstantsService);
            }
            else
            {
                OpenExternalWebBrowser(externalURL);
            }

            return true;
        }

        public async Task<bool> OpenWebBrowser(EnvironmentDTO environment, string externalURL, 
            bool isRequiredToConfirm = false, string parentWindowId = null, 
            string browserTitle = null)
        {
            string authenticatedUrl = string.Empty;

            // With no environment the URL is used unchanged.
            if (environment != null)
            {
                var idToken = "";
                var queryValues = new NameValueCollection();
                try
                {
                    idToken = await _restService.GetIdentityToken(environment);
                    queryValues.Add("idToken", idToken);
                    authenticatedUrl = externalURL.ToURI(string.Empty, queryValues).AbsoluteUri;
                }
                catch (HttpRequestException)
                {
                    // HTTP failures from the token request reach the caller unchanged; the general
                    // catch below would otherwise swallow them.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure leaves authenticatedUrl empty, so the plain URL is opened
                    // instead.
                    _logger.Error("Unable to get and identity token to pass the session", ex);
                }
            }
            if (string.IsNullOrEmpty(authenticatedUrl))
            {
                authenticatedUrl = externalURL;
            }
            // The original URL is passed as the confirmation text, so the dialog shows it rather
            // than the token-bearing one.
            return OpenWebBrowser(authenticatedUrl, isRequiredToConfirm, parentWindowId, externalURL);
        }

        /// <summary>
        /// Delegates to the Uri IsConnectible extension; the open methods here do not call it.
        /// </summary>
        public virtual bool IsUriConnectible(Uri uri)
        {
            return uri.IsConnectible();
        }

        /// <summary>
        /// Virtual, so a subclass can replace the actual process launch.
        /// </summary>
        protected virtual void ProcessStart(string fileName)
        {
            Process.Start(fileName);
        }

        private void OpenExternalWebBrowser(string externalURL)
        {
            ProcessStart(externalURL);
        }
    }
}
