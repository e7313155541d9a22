namespace Workstation.Model.Services
{
    using DTO;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Security;
    using System.Threading;
    using System.Threading.Tasks;
    using Services.Infrastructures;
    using System.Net.Http.Headers;
    using Newtonsoft.Json.Linq;
    using DTO.UserManagement;
    using System.Runtime.CompilerServices;
    
    /// <summary>
    /// REST access to an environment's server; session tokens are kept per environment.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Closes the session.
        /// </summary>
        /// <param name="env">The env.</param>
        Task<Rest.RestStatusResponse> CloseSession(EnvironmentDTO env);

        /// <summary>
        /// Logins the specified user to the specified server
        /// </summary>
        /// <param name="env">The environment used.</param>
         Task<Rest.RestSecurityTokens> CreateSession(EnvironmentDTO env, WorkstationHttpClient currentClient = null);

        /// <summary>
        /// Gets the authentication information. Ignore the given session data.
        /// </summary>
        Task<AuthenticationInfoDTO> GetAuthenticationInformation(string dossierServerURL, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Gets the dossier server URL status.
        /// </summary>
        Task<ApiStatusDTO> GetServerApiStatus(string dossierServerURL, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Paired with SetSessionTokens so a session can be captured and restored.
        /// </summary>
        Rest.RestSecurityTokens GetSessionTokens(EnvironmentDTO env);

        /// <summary>
        /// skipCookies set to true applies the tokens without touching cookies.
        /// </summary>
        void SetSessionTokens(EnvironmentDTO env, Rest.RestSecurityTokens tokens, bool skipCookies = false);

        /// <summary>
        /// Deletes the specified object at the specified url off Cloud Intelligence Server.
        /// </summary>
        /// <typeparam name="DTOObject">The type of the t object.</typeparam>
        /// <param name="url">The URL.</param>
        Task<DTOObject> DeleteAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, params object[] pathValues);

        /// <summary>
        /// Environment-level overload with no project scope.
        /// </summary>
        Task<DTOObject> DeleteAsync<DTOObject>(string url, EnvironmentDTO env, NameValueCollection queryStringParameters, params object[] pathValues);

        /// <summary>
        /// Unlike the other overloads, this one sends a JSON body with the delete.
        /// </summary>
        Task<DTOObject> DeleteAsync<DTOObject>(EnvironmentDTO env, ProjectDTO project, string url, string jsonSerializedContent, NameValueCollection queryStringParameters);
      
        /// <summary>
        /// Gets the asynchronous.
        /// </summary>
        /// <typeparam name="DTOObject">The type of the t object.</typeparam>
        /// <param name="url">The URL.</param>
        Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken);

        /// <summary>
        /// urlSegments fill placeholders in the url, in the order given.
        /// </summary>
        Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, string url, NameValueCollection queryStringParameters = null, CancellationToken cancelToken = default(CancellationToken), params object[] urlSegments);

        /// <summary>
        /// Takes query pairs as key/value pairs, so the same key may repeat.
        /// </summary>
        Task<DTOObject> GetAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, IEnumerable<KeyValuePair<string, string>> queryStringParameters, CancellationToken cancelToken, params object[] pathValues);

        Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, ProjectDTO project, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken = default(CancellationToken), params object[] pathValues);

        /// <summary>
        /// Posts the specified object to the specified url off Cloud Intelligence Server.
        /// </summary>
        /// <typeparam name="DTOObject">The type of the t object.</typeparam>
        /// <param name="url">The URL.</param>
        /// <param name="jsonSerializedContent">The json serialized content.</param>
        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, string jsonSerializedContent);

        /// <summary>
        /// Environment-level POST; urlSegments fill placeholders in the url.
        /// </summary>
        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, params object[] urlSegments);

        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues);

        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, CancellationToken cancelToken, params object[] pathValues);

        /// <summary>
        /// acceptableMediaType sets the Accept header, for responses that are not the default type.
        /// </summary>
        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, string jsonSerializedContent, MediaTypeWithQualityHeaderValue acceptableMediaType, params object[] pathValues);
        
        /// <summary>
        /// additionalHeaders are added to this request only.
        /// </summary>
        Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, NameValueCollection additionalHeaders);

        Task<Rest.ConnectionTestResult> TestEnvironmentSettings(EnvironmentDTO envToSave);

        /// <summary>
        /// Tests the settings with a new encrypted password in place of the stored one.
        /// </summary>
        Task<Rest.ConnectionTestResult> TestEnvironmentSettings(EnvironmentDTO envToSave, string newEncryptedPassword);

        /// <summary>
        /// Puts the specified message to the Dossier or Cloud Intelligence rest server.
        /// </summary>
        /// <typeparam name="DTOObject">The type of the t object.</typeparam>
        /// <param name="url">The URL.</param>
        /// <param name="env">The env.</param>
        /// <param name="project">The project.</param>
        /// <param name="queryStringParameters">The query string parameters.</param>
        /// <param name="jsonSerializedContent">Content of the json serialized.</param>
        /// <returns>The task of the update.</returns>
        Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues);

        Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, string jsonSerializedContent, params object[] urlSegments);

        Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, string jsonSerializedContent, CancellationToken cancelToken, params object[] urlSegments);

        /// <summary>
        /// Form fields are sent as multipart parts; the overload below adds raw byte parts.
        /// </summary>
        Task<DTOObject> PostMultipartFormAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, Dictionary<string, string> formParameters, params object[] pathValues);

        Task<DTOObject> PostMultipartFormAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, Dictionary<string, string> formParameters, Dictionary<string, byte[]> byteContents, params object[] pathValues);


        Task<DTOObject> PatchAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, params object[] pathValues);
        /// <summary>
        /// Reads propertyName from the response token and converts it to T.
        /// </summary>
        T ProcessJTokenResponse<T>(JToken response, string propertyName);

        /// <summary>
        /// Returns an identity token for the given environment's session.
        /// </summary>
        Task<string> GetIdentityToken(EnvironmentDTO env);
    }
}
