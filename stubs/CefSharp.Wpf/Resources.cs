// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// resource handlers, request contexts and cookies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CefSharp
{
    /// <summary>
    /// Base of the program's scheme handlers: holds the response they fill in.
    /// </summary>
    public class ResourceHandler : IResourceHandler
    {
        public ResourceHandler(string mimeType, Stream stream, bool autoDisposeStream)
        {
            MimeType = mimeType;
            Stream = stream;
        }

        public string MimeType { get; set; }
        public Stream Stream { get; set; }
        public int StatusCode { get; set; } = 200;
        public long? ResponseLength { get; set; }
        public CefErrorCode ErrorCode { get; set; }

        public virtual bool ProcessRequestAsync(IRequest request, ICallback callback)
        {
            callback.Continue();
            return true;
        }

        /// <summary>
        /// The MIME type for a file extension such as ".js" (the dot may be left out).
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return System.Web.MimeMapping.GetMimeMapping("file" + (extension != null && extension.StartsWith(".") ? extension : "." + extension));
        }
    }

    public interface IRequestContext
    {
        bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory);
    }

    public class RequestContextSettings
    {
        public string CachePath { get; set; }
        public bool PersistSessionCookies { get; set; }
    }

    public class RequestContext : IRequestContext
    {
        private readonly Dictionary<string, ISchemeHandlerFactory> _schemeHandlerFactories = new Dictionary<string, ISchemeHandlerFactory>();

        /// <summary>
        /// As the real one does, a context made with a cache folder creates that folder.
        /// </summary>
        public RequestContext(RequestContextSettings settings, IRequestContextHandler requestContextHandler)
        {
            if (!string.IsNullOrEmpty(settings?.CachePath))
            {
                Directory.CreateDirectory(settings.CachePath);
            }
            requestContextHandler?.OnRequestContextInitialized(this);
        }

        public bool RegisterSchemeHandlerFactory(string schemeName, string domainName, ISchemeHandlerFactory factory)
        {
            _schemeHandlerFactories[$"{schemeName}://{domainName}"] = factory;
            return true;
        }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public interface ICookieManager : IDisposable
    {
        bool IsDisposed { get; }
        Task<bool> SetCookieAsync(string url, Cookie cookie);
        void SetSupportedSchemes(string[] schemes, object callback);
        Task<List<Cookie>> VisitAllCookiesAsync();
    }

    /// <summary>
    /// Keeps the cookies set on it in memory; a cookie replaces the one with the same name, domain
    /// and path.
    /// </summary>
    public class CookieManager : ICookieManager
    {
        private readonly List<Cookie> _cookies = new List<Cookie>();

        public CookieManager(string path, bool persistSessionCookies, object callback)
        {
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// A cookie without a domain takes the host of the URL; an invalid URL sets nothing.
        /// </summary>
        public Task<bool> SetCookieAsync(string url, Cookie cookie)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
            {
                return Task.FromResult(false);
            }
            var stored = new Cookie { Name = cookie.Name, Value = cookie.Value, Domain = cookie.Domain ?? uri.Host, Path = cookie.Path ?? "/" };
            lock (_cookies)
            {
                _cookies.RemoveAll(c => c.Name == stored.Name && c.Domain == stored.Domain && c.Path == stored.Path);
                _cookies.Add(stored);
            }
            return Task.FromResult(true);
        }

        public void SetSupportedSchemes(string[] schemes, object callback)
        {
            // Every scheme keeps its cookies here, so there is nothing to restrict.
        }

        public Task<List<Cookie>> VisitAllCookiesAsync()
        {
            lock (_cookies)
            {
                return Task.FromResult(new List<Cookie>(_cookies));
            }
        }
    }
}
