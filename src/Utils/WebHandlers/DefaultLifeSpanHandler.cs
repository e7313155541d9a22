/*
 * Decides which popups in the embedded CefSharp browser open in the system browser through the
 * injected service and which ones CEF may create itself. The other lifespan callbacks keep CEF's
 * default behaviour.
 */
using CefSharp;
using System;
using Workstation.ViewModel.Services;
using Workstation.Utils.Extensions;
using Workstation.Model.Domain;

namespace Workstation.Utils.WebHandlers
{
    public class DefaultLifeSpanHandler : ILifeSpanHandler
    {
        private IOpenExternalWebBrowserService _openExternalWebBrowserService;

        public DefaultLifeSpanHandler(IOpenExternalWebBrowserService openExternalWebBrowserService)
        {
            _openExternalWebBrowserService = openExternalWebBrowserService;
        }

        /// <summary>
        /// Returning false keeps CEF's default close handling.
        /// </summary>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }

        /// <summary>
        /// Returning true cancels the CEF popup. A frame name of _blank or an empty name opens the
        /// URL externally. A URL containing about:blank, or a frame name that does not start with
        /// _systembrowser, returns false and lets CEF create the popup. A name such as
        /// _systembrowser1 opens externally. newBrowser stays null, so CEF builds any popup it
        /// creates.
        /// </summary>
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            if (targetFrameName == "_blank" || targetFrameName == string.Empty)
            {
                _openExternalWebBrowserService.OpenWebBrowser(targetUrl);
                return true;
            }
            else
            {
                if (targetUrl.Contains("about:blank") || !(targetFrameName.StartsWith("_systembrowser")))
                {
                    return false;
                }
                else
                {
                    _openExternalWebBrowserService.OpenWebBrowser(targetUrl);
                    return true;
                }
            }
        }
    }
}
