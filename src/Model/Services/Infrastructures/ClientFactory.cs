/*
 * Builds the plain and REST variants of the application's HTTP client around a caller-supplied
 * handler, which each client disposes along with itself.
 */
using System.Net.Http;

namespace Workstation.Model.Services.Infrastructures
{
    public class ClientFactory : IClientFactory
    {
        public WorkstationHttpClient CreateClient(HttpMessageHandler handler)
        {
            return new WorkstationHttpClient(handler);
        }

        public RestHttpClient CreateRestClient(HttpMessageHandler handler)
        {
            return new RestHttpClient(handler);
        }
    }
}
