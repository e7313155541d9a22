using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using Workstation.Model.DTO;
using Workstation.View.Services;

namespace Workstation.Model.Services.Rest.Authentication
{
    /// <summary>
    /// Closes the login window once a redirect lands on RequestUri, which is the signal that the
    /// SAML flow is finished.
    /// </summary>
    public class SamlCredentialsRequestHandler : RestCredentialsRequestHandler
    {
        public SamlCredentialsRequestHandler(IMessenger messengerInstance) : base(messengerInstance)
        {
        }

        #region IRequestHandler Implementation members

        public override bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // Only redirects are of interest here; the SAML flow returns to the client through a redirect.
            if (!isRedirect)
            {
                // Returning false lets ordinary navigation go ahead.
                return false;
            }

            // When the OnBeforeBrowse callback is executed, if the request URL matches the RequestUri 
            // of the sso/saml/REST call, and if the WindowId is set to a value
            // we simply close the login screen in order to return to the client
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out Uri currentUri))
            {
                // Uri.Equals compares the full address, so a redirect that differs only in query
                // or path will not match.
                if (RequestUri.Equals(currentUri))
                {
                    if (!string.IsNullOrEmpty(WindowId))
                    {
                        // Send close login window message to controller since the REST call triggered
                        // from this window was successful
                        var msg = new GenericMessage<WindowActions>(WindowActions.Close);
                        _messengerInstance.Send(msg, WindowId);
                    }
                    // Returning true cancels this navigation even when no WindowId is set, so the
                    // browser never loads the target page.
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
