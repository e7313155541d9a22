/*
 * Sends JSON bodies by POST or PUT and turns the reply into a typed DTO. Both public methods build
 * a request and pass it to SendAsync, which takes a fresh client from GetClient for each request.
 */
using System;
using System.Net.Http;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Workstation.Model.Extensions;
using Workstation.Model.DTO;
using Workstation.Model.Services.Infrastructures;

namespace Workstation.Model.Services
{
    public class RemoteDiagnosticsService : IRemoteDiagnosticsService
    {
        private readonly IClientFactory _clientFactory;

        public RemoteDiagnosticsService(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// Each call builds a new handler with the default cache level that sends the current
        /// user's default credentials, then wraps it in a client from the factory.
        /// </summary>
        private WorkstationHttpClient GetClient()
        {
            var handler = new WebRequestHandler
            {
                CachePolicy = new RequestCachePolicy(RequestCacheLevel.Default),
                UseDefaultCredentials = true
            };

            return _clientFactory.CreateClient(handler);
        }

        /// <summary>
        /// new Uri throws for a null or malformed url before anything is sent. The JSON string is
        /// sent unchanged as UTF-8 application/json.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string url, string serializedJson, CancellationToken cancelToken = default(CancellationToken))
        {
            var requestMessage = new Uri(url).GetHttpRequestMessage(method: HttpMethod.Post, content: new StringContent(serializedJson, Encoding.UTF8, "application/json"));
            var dto = await this.SendAsync<DTOObject>(requestMessage, cancelToken);
            return dto;
        }

        private async Task<DTOObject> SendAsync<DTOObject>(HttpRequestMessage requestMessage, CancellationToken cancelToken = default(CancellationToken))
        {
            var response = await GetClient().SendAsync(requestMessage, cancelToken);
            // A non-success status throws HttpRequestException here, so GetInstance reads the body
            // only for 2xx responses.
            response.EnsureSuccessStatusCode();
            var dto = await response.GetInstance<DTOObject>();
            return dto;
        }

        /// <summary>
        /// This method takes no CancellationToken, so the caller cannot cancel a PUT.
        /// </summary>
        public async Task<DTOObject> PutAsync<DTOObject>(string url, string jsonSerializedContent)
        {
            var requestMessage = new Uri(url).GetHttpRequestMessage(method: HttpMethod.Put, content: new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json"));
            var dto = await this.SendAsync<DTOObject>(requestMessage);
            return dto;
        }
    }
}
