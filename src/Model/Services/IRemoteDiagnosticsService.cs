namespace Workstation.Model.Services
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Sends diagnostics payloads to an absolute URL with no environment or session argument.
    /// </summary>
    public interface IRemoteDiagnosticsService
    {
        /// <summary>
        /// Posts the asynchronous.
        /// </summary>
        /// <typeparam name="DTOObject">The type of the t object.</typeparam>
        /// <param name="url">The URL.</param>
        /// <param name="jsonSerializedContent">Content of the json serialized.</param>
        /// <returns>A task with the posted object.</returns>
        Task<DTOObject> PostAsync<DTOObject>(string url, string jsonSerializedContent, CancellationToken cancelToken = default(CancellationToken));

		/// <summary>
		/// Puts the asynchronous.
		/// </summary>
		/// <typeparam name="DTOObject">The type of the t object.</typeparam>
		/// <param name="url">The URL.</param>
		/// <param name="jsonSerializedContent">Content of the json serialized.</param>
		/// <returns>A task containing the put object.</returns>
		Task<DTOObject> PutAsync<DTOObject>(string url, string jsonSerializedContent);

    }
}
