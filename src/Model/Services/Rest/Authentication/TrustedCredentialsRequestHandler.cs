using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using System;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Utils;
using Workstation.View.Services;

namespace Workstation.Model.Services.Rest.Authentication
{
    /// <summary>
    /// Closes the login window when the trusted-connect endpoint answers with a final, non-HTML
    /// response.
    /// </summary>
    public class TrustedCredentialsRequestHandler : RestCredentialsRequestHandler
    {
        public TrustedCredentialsRequestHandler(IMessenger messengerInstance) : base(messengerInstance)
        {
        }

        #region IRequestHandler Implementation members

        public override bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            // When the OnResourceResponse callback is executed, if the request URL matches the RequestUri 
            // of the trusted connect call, the status code is not a re-direct and the response is not HTML,
            // we simply close the login screen to return to the client
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out Uri currentUri))
            {
                // A 302 means the response is still redirecting, and an HTML response is a login
                // page, so neither counts as completion.
                if (RequestUri.Equals(currentUri) && response.StatusCode != 302 && response.MimeType != "text/html")
                {
                    if (!string.IsNullOrEmpty(WindowId))
                    {
                        // Send close login window message to controller since the REST call triggered
                        // from this window was successful
                        var msg = new GenericMessage<WindowActions>(WindowActions.Close);
                        _messengerInstance.Send(msg, WindowId);
                    }
                    // Returning false on the matching response lets CefSharp continue loading
                    // it, even when no close message is sent.
                    return false;
                }
            }

            return false;
        }

        #endregion
    }
}
