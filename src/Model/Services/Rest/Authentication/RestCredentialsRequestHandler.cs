/*
 * Provides a CefSharp request handler base for browser login windows and a helper that turns the
 * browser's cookies into REST security tokens. Each IRequestHandler callback gets a fixed answer:
 * browsing and resource loads continue, the auth, certificate-error and client-certificate
 * callbacks return false, and cookies may be read and set, with only OnBeforeBrowse and
 * OnResourceResponse open to override. The subclasses in this document override one of those,
 * compare the request URL with RequestUri, and send a close message to the window named by
 * WindowId. GetTokens then copies the context's cookies into a CookieCollection and takes the
 * iSession cookie value as the auth token.
 */
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.View.Services;

namespace Workstation.Model.Services.Rest.Authentication
{
    /// <summary>
    /// The class allows us to intercept a response from an SSO/SAML login and extract the
    /// request headers cookies. See SamlCredentialsRequestHandler.cs and TrustedCredentialsRequestHandler.cs
    /// handlers for login strategy they currently support.
    /// </summary>
    public abstract class RestCredentialsRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Shared with subclasses, which send the window close message through it.
        /// </summary>
        protected IMessenger _messengerInstance;

        /// <summary>
        /// Stored for users of the handler; no method here reads it.
        /// </summary>
        public EnvironmentDTO EnvironmentDto { get; set; }

        /// <summary>
        /// The Uri of the sso/saml/REST call. This will match the Uri of the request in the window opened in order
        /// to intercept the cookies in the response
        /// </summary>
        public Uri RequestUri { get; set; }

        /// <summary>
        /// Used as the messenger token, so only the recipient registered under this id gets the
        /// close message; subclasses skip sending when it is null or empty.
        /// </summary>
        public string WindowId { get; set; }

        public RestCredentialsRequestHandler(IMessenger messengerInstance)
        {
            _messengerInstance = messengerInstance;
        }

        #region IRequestHandler Implementation members

        /// <summary>
        /// Returning false means this handler supplies no credentials for HTTP or proxy auth
        /// challenges.
        /// </summary>
        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            return false;
        }

        /// <summary>
        /// By default navigation proceeds; the SAML subclass overrides this to act on the redirect
        /// that reaches RequestUri.
        /// </summary>
        public virtual bool OnBeforeBrowse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        /// <summary>
        /// Returns null when no cookie manager is available; otherwise it returns a token pair
        /// whose auth token stays empty when no iSession cookie exists. Example: cookies
        /// iSession=abc and x=1 give auth token abc and a jar holding both cookies.
        /// </summary>
        public static async Task<RestSecurityTokens> GetTokens(IRequestContextHandler requestContextHandler)
        {
            ICookieManager cookieManager = null;
            cookieManager = requestContextHandler.GetCookieManager();

            if (cookieManager == null)
            {
                return null;
            }

            var authToken = string.Empty;

            // Visits every cookie in the context, not only those for one host.
            var cookies = await cookieManager.VisitAllCookiesAsync();

            //try to get iSession from cookies
            var iSession = cookies.FirstOrDefault(c => c.Name == "iSession");
            // Only the first cookie named exactly iSession is used.
            if (iSession != null)
            {
                authToken = iSession.Value;
            }

            var cookieJar = new CookieCollection();

            // add cookies from WebBrowser control and initialize CookieContainer of requestContext.
            // this process is to make sure the control is in a state that has all the right cookies.
            // for example: some encrypted and other cookies that get refreshed after a request goes out
            cookies.ForEach((c) =>
            {
                var value = c.Value;
                // A value holding a comma or semicolon is wrapped in double quotes unless it
                // already starts and ends with one: a;b becomes "a;b", while "a;b" stays as it is.
                if (System.Text.RegularExpressions.Regex.IsMatch(value, "[,;]"))
                {
                    if (!value.StartsWith("\"") || !value.EndsWith("\""))
                    {
                        value = string.Format("\"{0}\"", value);
                    }
                }
                // Only name, value, path and domain are copied; other cookie attributes are not.
                cookieJar.Add(new System.Net.Cookie(c.Name, value, c.Path, c.Domain));
            });

            return new RestSecurityTokens(cookieJar, authToken);
        }

        /// <summary>
        /// Continue lets each resource load unchanged.
        /// </summary>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            return CefReturnValue.Continue;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            return false;
        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return false;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {

        }

        /// <summary>
        /// By default responses are not acted on; the trusted subclass overrides this to detect the
        /// non-redirect, non-HTML response at RequestUri.
        /// </summary>
        public virtual bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }

        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            // The callback is disposed without a certificate being selected, and false is
            // returned.
            callback?.Dispose();
            return false;
        }

        public void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
        }

        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        /// <summary>
        /// Cookie reads and writes are allowed for every request, so the login's cookies reach the
        /// cookie manager that GetTokens reads.
        /// </summary>
        public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return true;
        }

        public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, CefSharp.Cookie cookie)
        {
            return true;
        }
        #endregion
    }
}
