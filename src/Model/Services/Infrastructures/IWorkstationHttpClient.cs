/*
 * Abstraction over an HTTP client that exposes default request headers, GET and send overloads, a
 * settable timeout and cancellation of pending requests. It is also disposable, so callers can
 * depend on this interface instead of a concrete client and dispose it when done.
 */
namespace Workstation.Model.Services.Infrastructures
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IWorkstationHttpClient : IDisposable
    {
        HttpRequestHeaders DefaultRequestHeaders { get; }

        Task<HttpResponseMessage> GetAsync(Uri requestUri, CancellationToken cancellationToken);
        
        Task<HttpResponseMessage> GetAsync(string requestUri);
        
        Task<HttpResponseMessage> GetAsync(Uri requestUri);
        
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);
        
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);
        
        /// <summary>
        /// Only this send method makes its cancellation token optional; the other SendAsync
        /// overloads either require the token or leave it out.
        /// </summary>
        Task<HttpResponseMessage> SendWithRetryAsync(HttpRequestMessage request, CancellationToken cancellationToken = default(CancellationToken));

        void CancelPendingRequests();

        TimeSpan Timeout { get; set; }
    }
}
