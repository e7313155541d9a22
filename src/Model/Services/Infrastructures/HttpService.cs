/*
 * Downloads bytes or text from a URI with a single GET through one lazily created, cached client,
 * and throws when the response status is not a success. The client is built on a WebRequestHandler
 * with a default cache policy and a 10 MB response buffer limit, and it is reused until Dispose
 * releases it.
 */
using System;
using System.Net.Cache;
using System.Net.Http;
using System.Threading.Tasks;

namespace Workstation.Model.Services.Infrastructures
{
    public class HttpService : IHttpService, IDisposable
    {       
        private const long MAX_CONTENT_BUFFER_SIZE = 10485760;//10MB

        protected WorkstationHttpClient _cachedClient;

        protected WorkstationHttpClient CachedClient
        {
            get
            {
                // The client is created on first use; after Dispose clears the field, the next
                // call builds a new client.
                return _cachedClient ?? (_cachedClient = GetHttpClient());
            }
        }

        private static WorkstationHttpClient GetHttpClient()
        {
            return new WorkstationHttpClient(new WebRequestHandler() { CachePolicy = new RequestCachePolicy() })
            {
                MaxResponseContentBufferSize = MAX_CONTENT_BUFFER_SIZE,
            };
        }

        public async Task<byte[]> GetBinaryArrayAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // Plain GetAsync is used here, so these calls get none of SendWithRetryAsync's retries
            // or error parsing.
            using (var response = await CachedClient.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public async Task<string> GetTextAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            using (var response = await CachedClient.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }
        
        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cachedClient?.Dispose();
                _cachedClient = null;
            }
        }

        #endregion
    }
}
