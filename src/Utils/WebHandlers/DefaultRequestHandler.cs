/*
 * Implements CefSharp's request hooks for the embedded browser. Link clicks in top-level frames go
 * to the system browser unless ForceInternalLaunch is set. HTML server-error responses get an
 * error filter, and outside developer mode a crashed renderer is sent to a local error page.
 * Before each resource loads, the Headers collection is stamped onto requests under EnvironmentUrl
 * and the DataHandler's default headers onto every request, so both must be set before navigation
 * to take effect. The remaining hooks return fixed values.
 */
using CefSharp;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using Workstation.Model.Domain;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.WebBrowserBridges;

namespace Workstation.Utils.WebHandlers
{
    public class DefaultRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Set through DataHandler; while it is null, no default headers are added.
        /// </summary>
        private DataHandler _dataHandler;
        private IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private readonly IAssemblyHelpers _assemblyHelper;
        private readonly ISettings _settings;
        private readonly static ILog _logger = LogManager.GetLogger(typeof(DefaultRequestHandler).FullName);
        /// <summary>
        /// Base address whose requests receive the Headers collection; while it is null, no request
        /// receives it.
        /// </summary>
        public Uri EnvironmentUrl { get; set; }

        /// <summary>
        /// These values are copied onto matching requests, overwriting any header of the same name
        /// already present.
        /// </summary>
        public NameValueCollection Headers { get; set; } = new NameValueCollection();

        public DefaultRequestHandler(IOpenExternalWebBrowserService openExternalWebBrowserService, IAssemblyHelpers assemblyHelper
            , ISettings settings)
        {
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _assemblyHelper = assemblyHelper;
            _settings = settings;
        }

        /// <summary>
        /// Returning false cancels the request instead of supplying credentials.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        /// <summary>
        /// Only text/html responses with status 500, 502, 503 or 504 are filtered, each through a
        /// new ErrorResponseFilter. A null return leaves the body untouched, so a 404 page or a
        /// JSON 500 passes through unchanged.
        /// </summary>
        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            if (response.MimeType == "text/html")
            {
                switch (response.StatusCode)
                {
                    case (int)System.Net.HttpStatusCode.InternalServerError:
                    case (int)System.Net.HttpStatusCode.BadGateway:
                    case (int)System.Net.HttpStatusCode.ServiceUnavailable:
                    case (int)System.Net.HttpStatusCode.GatewayTimeout:
                        return new ErrorResponseFilter(_assemblyHelper);
                }
            }
            return null;
        }

        /// <summary>
        /// This method is triggered when a user navigates to a page with a link. Clicked links outside of sub frames
        /// are opened in the external web browser unless internal launch is forced.
        /// </summary>
        /// <returns>
        /// Return true to cancel the navigation or false to allow the navigation to proceed in the source frame.
        /// </returns>
        public bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // userGesture and isRedirect are not consulted in this decision.
            if (request.TransitionType == TransitionType.LinkClicked && request.ResourceType != ResourceType.SubFrame && !ForceInternalLaunch)
            {
                _openExternalWebBrowserService.OpenWebBrowser(request.Url);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called before a resource is loaded. We will add some workstation data in request header in order to maintain session if user
        /// open an external link or close the application during his session.
        /// </summary>
        /// <param name="browserControl">control browser trigerring the event</param>
        /// <param name="browser">browser</param>
        /// <param name="frame">IFrame</param>
        /// <param name="request">IRequest content</param>
        /// <param name="callback">IRequestCallback</param>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            try
            {
                Uri url = null;
                // URLs that fail to parse skip the environment headers but still receive the
                // default headers below.
                if (Uri.TryCreate(request.Url, UriKind.RelativeOrAbsolute, out url))
                {
                    // IsBaseOf limits the environment headers to URLs under EnvironmentUrl, and a
                    // null EnvironmentUrl counts as no match.
                    if (EnvironmentUrl?.IsBaseOf(url) ?? false) 
                    {
                        var headers = request.Headers;
                        foreach (string key in Headers.Keys)
                        {
                            // Keys that IsNullOrEmpty flags are skipped.
                            if (!key.IsNullOrEmpty())
                            {
                                headers[key] = Headers[key];
                            }
                        }
                        if (headers["Origin"] == "null")
                        {
                            headers["Origin"] = $"{LocalSchemeHandlerFactory.SchemeName}://plugins";
                        }
                        // The edited collection is assigned back so that the changes reach the
                        // request.
                        request.Headers = headers;
                    }
                }
                // Default headers apply to every request regardless of URL and are written after
                // the environment headers, so they win when a name appears in both.
                if (_dataHandler?.DefaultHeaders != null)
                {
                    var headers = request.Headers;
                    foreach (KeyValuePair<string, string> entry in _dataHandler.DefaultHeaders)
                    {
                        headers[entry.Key] = entry.Value;
                    }
                    request.Headers = headers;
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged, and the request still proceeds.
                _logger.Error("headers could not be added", ex);
            }
            // Continue is returned on every path, so this hook never cancels or delays a load.
            return CefReturnValue.Continue;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // Returning false cancels the request on a certificate error rather than continuing.
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        /// <summary>
        /// Returning true lets CEF try the operating system's handler for protocols it cannot load.
        /// </summary>
        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return true;
        }

        /// <summary>
        /// Returning false cancels quota requests.
        /// </summary>
        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
            // Only crashes that still have a main frame are handled; other termination statuses
            // are ignored.
            if (status == CefTerminationStatus.ProcessCrashed && browser != null && browser.MainFrame != null)
            {
                _logger.Error($"Render process Crashed for url {browser.MainFrame.Url}");

                // In developer mode, the crashed page is left in place.
                if (!_settings.IsDeveloperMode) {
                    browser.MainFrame.LoadUrl(Constants.WEB_ERROR_PAGE_URL);
                }
            }
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            // Disposing the callback gives up choosing a certificate, and returning false leaves
            // the choice to CEF's default handling.
            callback?.Dispose();
            return false;
        }

        public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            // Cookies may be read and written for every request.
            return true;
        }

        public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return true;
        }

        /// <summary>
        /// When true, clicked links stay in the embedded browser instead of opening externally.
        /// </summary>
        public bool ForceInternalLaunch { get; set; }

        /// <summary>
        /// Holds the source of DefaultHeaders, which is read on every resource load.
        /// </summary>
        public DataHandler DataHandler
        {
            get { return _dataHandler; }
            set { _dataHandler = value; }
        }
    }
}
