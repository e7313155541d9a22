using CefSharp;
using System;

namespace Workstation.Utils.WebHandlers
{
    /// <summary>
    /// Supplies one lazily created cookie manager per handler and disposes it with the handler.
    /// </summary>
    public class RequestContextHandler : IRequestContextHandler, IDisposable
    {
        // A custom CookieManager
        private ICookieManager _customCookieManager;

        // IDisposable implementation, clean up CookieManager etc.
        protected virtual void Dispose(bool disposing)
        {
            // Only disposes the cookie manager when explicitly disposed and not already disposed
            // by others.
            if (disposing && _customCookieManager != null && !_customCookieManager.IsDisposed)
            {
                _customCookieManager.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public ICookieManager GetCookieManager()
        {
            // A custom cookie manager, must be disposed separately as we're returning it
            // from this method.
            _customCookieManager = _customCookieManager ?? new CookieManager(null, true, null);
            return _customCookieManager;
        }

        public bool OnBeforePluginLoad(string mimeType, string url, bool isMainFrame, string topOriginUrl, WebPluginInfo pluginInfo, ref PluginPolicy pluginPolicy)
        {
            return false;
        }

        public void OnRequestContextInitialized(IRequestContext requestContext)
        {
        }
    }
}
