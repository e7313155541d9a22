namespace Workstation.Model.Services.Infrastructures
{
    using System.Net.Http;

    /// <summary>
    /// Interface for client factory.
    /// </summary>
    public interface IClientFactory
    {
        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="handler">The http message handler.</param>
        /// <returns>HttpClient object.</returns>
        WorkstationHttpClient CreateClient(HttpMessageHandler handler);

        /// <summary>
        /// Creates the rest client.
        /// </summary>
        /// <param name="handler">The http message handler.</param>
        /// <returns>RestHttpClient object.</returns>
        RestHttpClient CreateRestClient(HttpMessageHandler handler);
    }
}
