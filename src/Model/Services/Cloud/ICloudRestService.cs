/*
 * Contract for the REST layer beneath cloud management, where every call carries a
 * CloudManagementSettingsDTO. CreateSession returns a string and takes a cacheConnection flag that
 * defaults to true. The generic Post and Get methods return the response typed as the caller's
 * chosen DTOObject, and CloseSession returns a REST status.
 */
namespace Workstation.Model.Services.Cloud
{
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;
    using DTO.Cloud;

    public interface ICloudRestService
    {
        Task<string> CreateSession(CloudManagementSettingsDTO cloudSettings, bool cacheConnection = true, CancellationToken token = default(CancellationToken));

        Task<Rest.RestStatusResponse> CloseSession(CloudManagementSettingsDTO cloudSettings);

        Task<DTOObject> PostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent);

        /// <summary>
        /// pathValues is a params array, so a caller may pass none of them or several alongside the
        /// URL and JSON body.
        /// </summary>
        Task<DTOObject> PostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, params object[] pathValues);

        /// <summary>
        /// Only this overload constrains the result type to SSOResponseWrapper; the cancellable
        /// overload on the next line has no such constraint.
        /// </summary>
        Task<DTOObject> SSOSystemPostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, params object[] pathValues) where DTOObject : SSOResponseWrapper;

        Task<DTOObject> SSOSystemPostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, CancellationToken token, params object[] pathValues);

		/// <summary>
		/// These GET overloads differ by whether they take query-string parameters and path values,
		/// and each of them requires a cancellation token.
		/// </summary>
		Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken);

        Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, CancellationToken cancelToken);

        Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken, params object[] pathValues);
        
    }
}
