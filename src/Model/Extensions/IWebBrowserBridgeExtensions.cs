/*
 * Runs JavaScript in the CefSharp browser held by an IWebBrowserBridge. The evaluation helpers
 * check that a browser is present, await the JavascriptResponse, and return its Result on success.
 * On failure they throw an Exception carrying the script's error message, and the generic forms
 * cast the result to T. The embedded-script helpers read a JS resource from this assembly and
 * evaluate it in the main frame. ExecuteScriptAsync starts a script without waiting for any
 * result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using CefSharp;
using Workstation.Model.Infrastructures;
using Workstation.Utils;

namespace Workstation.Model.Extensions
{
    public static class IWebBrowserBridgeExtensions
    {
        public static async Task<T> EvaluateScriptAsync<T>(this IWebBrowserBridge webBrowserBridge, string script, params object[] args)
        {
            // This is a plain cast. For value types the boxed result must be exactly T, otherwise
            // an InvalidCastException is thrown.
            return (T)await webBrowserBridge.EvaluateScriptAsync(script, args);
        }

        public static async Task<object> EvaluateScriptAsync(this IWebBrowserBridge webBrowserBridge, string script, params object[] args)
        {
            var webBrowser = webBrowserBridge?.WebBrowser;
            // A null bridge and a bridge without a browser both end in an ArgumentNullException.
            EnsureBrowser(webBrowser);

            JavascriptResponse response = await webBrowser.EvaluateScriptAsync(script, args);

            if (response.Success)
            {
                return response.Result;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }

        private static void EnsureBrowser(IWebBrowser browser)
        {
            if (browser == null)
                throw new ArgumentNullException();
        }

        public static async Task<T> EvaluateScriptInMainFrameAsync<T>(this IWebBrowserBridge webBrowserBridge, string script)
        {
            var webBrowser = webBrowserBridge?.WebBrowser;
            EnsureBrowser(webBrowser);

            // "about:blank" is passed as the script URL argument of the frame evaluation.
            JavascriptResponse response = await webBrowser.GetMainFrame().EvaluateScriptAsync(script, "about:blank");

            if (response.Success)
            {
                return (T)response.Result;
            }
            else
            {
                throw new Exception(response.Message);
            }
        }
        
        public static async Task<Object> EvaluateEmbeddedJSInMainFrameAsync(this IWebBrowserBridge webBrowserBridge, string jsResourcePath)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null for an unknown resource name, and the
            // StreamReader constructor then throws.
            using (Stream stream = assembly.GetManifestResourceStream(jsResourcePath))
            using (StreamReader reader = new StreamReader(stream))
            {
                var scripToLoadAdapter = string.Format("{0}", reader.ReadToEnd());
                return await webBrowserBridge.EvaluateScriptInMainFrameAsync<Object>(scripToLoadAdapter);
            }
        }
		
		public static async Task LoadJSUtils(this IWebBrowserBridge bridge)
        {
            String filePath = Constants.JAVASCRIPT_UTILITIES_PATH;
            await bridge.EvaluateEmbeddedJSInMainFrameAsync(filePath);
        }
			
        public static void ExecuteScriptAsync(this IWebBrowserBridge webBrowserBridge, string script, params object[] args)
        {
            var webBrowser = webBrowserBridge?.WebBrowser;
            EnsureBrowser(webBrowser);

            // The browser call does not wait for the script, so neither its result nor its errors
            // reach the caller.
            webBrowser.ExecuteScriptAsync(script, args);
        }
    }
}
