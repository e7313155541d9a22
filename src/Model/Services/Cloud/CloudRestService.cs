using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.Exceptions;
using Workstation.Model.Services.Rest;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.Utils.Secure;

namespace Workstation.Model.Services.Cloud
{
    /// <summary>
    /// A service class for handling all external API requests to Cloud Management Services
    /// </summary>
    public class CloudRestService : ICloudRestService
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the RestService class.
        /// </summary>
        /// <param name="client">HttpClient to use for any connections to default host</param>
        public CloudRestService(HttpClient client)
        {
            // This is a process-wide setting. It affects every ServicePoint created afterwards,
            // not only this client.
            ServicePointManager.DefaultConnectionLimit = MAX_NUMBER_CONCURRENT_CONNECTIONS;
            // The constructor mutates the caller's HttpClient and stores it in a static field. A
            // later instance replaces the client for all instances.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _clientToUse = client;
            _logger = LogManager.GetLogger(this.GetType().FullName);

        }
        #endregion
        #region Vars
        private const int NUMBER_OF_RETRIES = 3;
        private const string SESSION_HEADER_NAME = "token";
        private const string APP_HEADER_NAME = "appKey";
        private const string PRIVATE_KEY = "YOUR_PRIVATE_KEY";
        private const string RETURN_URL = "https://workstation.windows.example";
        // store different connections and their session tokens
        Dictionary<string, string> _connections = new Dictionary<string, string>();
        private readonly int RETRY_DELAY_MM = 1000;
        private readonly int MAX_NUMBER_CONCURRENT_CONNECTIONS = 5;
        #endregion
        #region Properties
        private static HttpClient _clientToUse = null;
        private static ILog _logger;
        public static readonly int APP_KEY = 0;
        #endregion
        #region Public Methods

        /// <summary>
        /// Creates a session with Cloud Management Services
        /// 
        /// Note: this method must be called before any other.
        /// </summary>
        /// <param name="cacheConnection">Boolean indicating whether a connection details should be cached</param> 
        /// <param name="cloudSettings">The cloud management settings object that retrieves connection details</param>
        /// 
        /// <returns>A Task containing a string that can be used to retrieve a cached session</returns>
        /// <exception cref="ArgumentNullException">Thrown when any key parameter is empty</exception>
        /// <exception cref="ArgumentException">Thrown when the database is invalid or no login information is specified without empty</exception>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        public async Task<string> CreateSession(CloudManagementSettingsDTO cloudSettings, bool cacheConnection = true, CancellationToken token = default(CancellationToken))
        {
            // try obtain a valid token
            string password = string.Empty;
            if (!String.IsNullOrEmpty(cloudSettings.EncryptedPassword))
            {
                // A non-empty EncryptedPassword is decrypted into a plain string for the JSON
                // body. An empty one sends an empty password.
                password = cloudSettings.EncryptedPassword.Decrypt().SecureStringToString();
            }
            var json = JsonConvert.SerializeObject(new { appKey = APP_KEY, email = cloudSettings.Email, privateKey = PRIVATE_KEY,
                returnURL = RETURN_URL, password = password, clientIP = "10.1.1.1" });
            EnsureClientHeaders();
            var response = "YOUR_DEFAULT_TOKEN";
            // The sign-in call goes through the non-retrying SSO path. A failed login code throws
            // WorkstationWebException from EnsureSuccessCode instead of looping.
            var token1 = await SSOSystemPostAsync<SSOToken>(cloudSettings, CloudManagementServicesURI.SignIn, json);
            response = token1.Token;
            // An empty token is returned but never cached, so the next GetConnection attempts
            // sign-in again.
            if (!string.IsNullOrEmpty(response) && cacheConnection)
            {
                // cache connection details
                lock (_connections)
                {
                    string key = cloudSettings.Email;
                    // The cache is keyed by email alone. Signing in again with the same email
                    // replaces the earlier token, even for a different ServerURL.
                    _connections[key] = response;
                }
            }
            return response;
        }
        /// <summary>
        /// Helper method to manage client headers
        /// </summary>
        private void EnsureClientHeaders()
        {
            // Removing both headers lets the next token-bearing call install the app header
            // and the token returned by sign-in. It also keeps the sign-in request itself from
            // carrying an old session header.
            _clientToUse.DefaultRequestHeaders.Remove(APP_HEADER_NAME);
            _clientToUse.DefaultRequestHeaders.Remove(SESSION_HEADER_NAME);
        }
        /// <summary>
        /// Closes the cached sesson 
        /// </summary>
        /// <param name="cloudSettings">The Cloud Management settings object that retrieves connection details</param> 
        /// <returns>A RestStatusResponse that will indicate the success of the request</returns>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        /// 
        public async Task<RestStatusResponse> CloseSession(CloudManagementSettingsDTO cloudSettings)
        {
            RestStatusResponse status = new RestStatusResponse();
            // A null cloudSettings throws here, so the null-conditional on the sign-out URL below
            // never takes effect.
            string key = cloudSettings.Email;
            if (_connections.ContainsKey(key))
            {
                try
                {
                    var json = JsonConvert.SerializeObject(new { appKey = APP_KEY, token = _connections[key] });
                    // The token is removed from the cache before the sign-out request is sent. The
                    // local session is dropped even if the request then throws.
                    lock (_connections)
                    {
                        _connections.Remove(key);
                    }
                    var response = await GetClient().PostAsync(cloudSettings?.ServerURL.ToURI(CloudManagementServicesURI.SignOut), new StringContent(json, Encoding.UTF8, "application/json"));
                    // Success is set whenever PostAsync returns. The HTTP status of the sign-out
                    // response is not inspected.
                    status.Status = Model.Services.Rest.RestStatus.Success;
                }
                catch (Exception e)
                {
                    status.Status = Model.Services.Rest.RestStatus.Error;
                    _logger.Error("Error While Closing session", e);
                }
            }
            else
            {
                // With no cached session the result is still Success, so calling this twice is
                // harmless.
                status.Message = "No Session in memory, no request was sent";
                status.Status = Model.Services.Rest.RestStatus.Success;
            }
            return await Task.FromResult(status);
        }
        /// <summary>
        /// Sends an HTTP POST request and returns the serialized DTOObject contained in the response
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="requestUrl">The relative url that will be used in the HTTP POST request</param>
        /// <param name="jsonSerializedContent">A json string representing the content of the HTTP POST request</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        /// <exception cref="ArgumentException">
        /// Thrown when any of the following happens:
        ///      (i) the serverUrl is null or empty   - The CloudSettings should have valid Url
        ///      (ii) the Email is null or empty
        /// </exception>
        public async Task<DTOObject> PostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent)
        {
            return await this.PostAsync<DTOObject>(cloudSettings, requestUrl, jsonSerializedContent, string.Empty);
        }

        /// <summary>
        /// Sends an HTTP POST request and returns the serialized DTOObject contained in the response
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="requestUrl">The relative url that will be used in the HTTP POST request</param>
        /// <param name="jsonSerializedContent">A json string representing the content of the HTTP POST request</param>
        /// <param name="pathValues">MeteredAPIURI values to replace in the URI</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        /// <exception cref="ArgumentException">
        /// Thrown when any of the following happens:
        ///      (i) the serverUrl is null or empty   - The CloudSettings should have valid Url
        ///      (ii) the Email is null or empty
        /// </exception>
        /// <exception cref="ArgumentCountException">Thrown when the amount of pathValues don't match the actual amount on the URI given</exception>
        public async Task<DTOObject> PostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, params object[] pathValues)
        {
            // With null cloudSettings, the later cloudSettings.Email access throws
            // NullReferenceException before any request is sent.
            var requestUri = cloudSettings?.ServerURL.ToURI(requestUrl, pathValues: pathValues);

            return await RetryTask<DTOObject>(cloudSettings, async () =>
            {
                var sessionToken = await GetConnection(cloudSettings);
                var content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");
                // The token is fetched on each attempt, so a retry after cache removal signs in
                // again. Each attempt builds new content because a sent StringContent is not
                // reused.
                return await GetClient(sessionToken).PostAsync(requestUri, content);
            }, default(CancellationToken), cloudSettings.Email, HttpMethod.Post);
        }
        /// <summary>
        /// Sends an HTTP POST request for SSO and returns the serialized DTOObject contained in the response, this will not retry
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="requestUrl">The relative url that will be used in the HTTP POST request</param>
        /// <param name="jsonSerializedContent">A json string representing the content of the HTTP POST request</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        /// <exception cref="ArgumentException">
        /// Thrown when any of the following happens:
        ///      (i) the serverUrl is null or empty   - The CloudSettings should have valid Url
        ///      (ii) the Email is null or empty
        /// </exception>
        public async Task<DTOObject> SSOSystemPostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, params object[] pathValues) where DTOObject : SSOResponseWrapper
        {
            var requestUri = cloudSettings?.ServerURL.ToURI(requestUrl, pathValues: pathValues);

            HttpClient client = GetClient();
            DTOObject deserializedObject;
            var content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(requestUri, content);
            var responseString = string.Empty;
            if (response.Content != null)
            {
                responseString = await response.Content.ReadAsStringAsync();
                // https://stackoverflow.com/questions/14073211/how-can-i-prevent-httpclient-readasstringasync-from-appending-double-quotes-to-t/14074138#14074138
                // If the result of ReadAsStringAsync is double encoded, C# will automatically embed it inside double quotes, but add the escape slashes
                responseString = GetJSONFromDoubleEncodedString(responseString);
                // Null values in the json messages are stored in the DateTime fields as "u0027"
                responseString = GetJSONFromInvalidUnicodeString(responseString);
            }
            // Deserialization happens before the status check, so a non-JSON error body can throw
            // a JSON exception here before EnsureSuccessStatusCode gets a chance to run.
            deserializedObject = Newtonsoft.Json.JsonConvert.DeserializeObject<DTOObject>(responseString);

            if (response.IsSuccessStatusCode)
            {
                // Even with HTTP 2xx, the body's SSO code must be SuccessLogin or
                // SuccessGettingUserInfo, otherwise this throws.
                EnsureSuccessCode(deserializedObject);
                return deserializedObject;
            }
            // For a non-success status this throws HttpRequestException, which means the following
            // return is reached only in theory.
            response.EnsureSuccessStatusCode();
            return default(DTOObject);
        }

        /// <summary>
        /// Sends an HTTP POST request for SSO and returns the serialized DTOObject contained in the response, this will not retry
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="requestUrl">The relative url that will be used in the HTTP POST request</param>
        /// <param name="jsonSerializedContent">A json string representing the content of the HTTP POST request</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="WorkstationWebException">Thrown when there is a problem with Cloud Management Services</exception>
        /// <exception cref="ArgumentException">
        /// Thrown when any of the following happens:
        ///      (i) the serverUrl is null or empty   - The CloudSettings should have valid Url
        ///      (ii) the Email is null or empty
        /// </exception>
        public async Task<DTOObject> SSOSystemPostAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string requestUrl, string jsonSerializedContent, CancellationToken token, params object[] pathValues)
        {
            var requestUri = cloudSettings?.ServerURL.ToURI(requestUrl, pathValues: pathValues);
            
            HttpClient client = GetClient();
            var content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");
            var response = await client.PostAsync(requestUri, content, token);
            // Unlike the other overload, this one throws on a failed status before the body is
            // read, and it never checks the SSO code.
            response.EnsureSuccessStatusCode();
            var responseString = string.Empty;
            if (response.Content != null)
            {
                responseString = await response.Content.ReadAsStringAsync();
                // If the result of ReadAsStringAsync is double encoded, C# will automatically embed it inside double quotes, but add the escape slashes
                responseString = GetJSONFromDoubleEncodedString(responseString);
                // Null values in the json messages are stored in the DateTime fields as "u0027"
                responseString = GetJSONFromInvalidUnicodeString(responseString);
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DTOObject>(responseString);
        }

        /// <summary>
        /// Sends an HTTP GET request and returns the serialized DTOObject contained in the response
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="url">The relative url that will be used in the HTTP GET request</param>
        /// <param name="queryStringParameters">Key value pairs of the additional parameters to the request</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the server url is null or empty, or the Email is null or empty
        /// </exception>
        public async Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken)
        {
            return await this.GetAsync<DTOObject>(cloudSettings, url, queryStringParameters, cancelToken, string.Empty);
        }

        /// <summary>
        /// Sends an HTTP GET request and returns the serialized DTOObject contained in the response
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="url">The relative url that will be used in the HTTP GET request</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the server url is null or empty, or the Email is null or empty
        /// </exception>
        /// <exception cref="ArgumentCountException">Thrown when the amount of pathValues don't match the actual amount on the URI given</exception>
        public async Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, CancellationToken cancelToken)
        {
            return await this.GetAsync<DTOObject>(cloudSettings, url, null, cancelToken, string.Empty);
        }

        /// <summary>
        /// Sends an HTTP GET request and returns the serialized DTOObject contained in the response
        /// </summary>
        /// <typeparam name="DTOObject">The object type that will be returned in the response</typeparam>
        /// <param name="CloudSettings">The Cloud Management settings object that retrieves connection details</param>
        /// <param name="url">The relative url that will be used in the HTTP GET request</param>
        /// <param name="queryStringParameters">Key value pairs of the additional parameters to the request</param>
        /// <param name="pathValues">MeteredAPIURI values to replace in the URI</param>
        /// <returns>A Task containing the serialized object</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when the server url is null or empty, or the Email is null or empty
        /// </exception>
        /// <exception cref="ArgumentCountException">Thrown when the amount of pathValues don't match the actual amount on the URI given</exception>
        public async Task<DTOObject> GetAsync<DTOObject>(CloudManagementSettingsDTO cloudSettings, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken, params object[] pathValues)
        {
            // This checks up front because the Email dereference passed to RetryTask would
            // otherwise throw NullReferenceException.
            if (cloudSettings == null)
                throw new ArgumentNullException(nameof(cloudSettings), "The Cloud Settings are not defined");

            var requestUri = cloudSettings?.ServerURL.ToURI(url, queryStringParameters, pathValues);
            return await RetryTask<DTOObject>(cloudSettings, async () =>
            {
                var sessionToken = await GetConnection(cloudSettings);
                var response = await GetClient(sessionToken).GetAsync(requestUri, cancelToken);
                return response;
            }, cancelToken, cloudSettings.Email, HttpMethod.Get);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This helper method will return a new preconfigured client for connecting to Cloud Management Services.
        /// </summary>
        /// 
        /// <param name="sessionToken">The session token to be used in the header, if null or empty then the default client will be return</param>
        /// <returns>A fresh httpClient for making requests with</returns>
        private HttpClient GetClient(string sessionToken = null)
        {
            // This operation should only happen when a successful 'Login' operation has been sent.
            if (false == string.IsNullOrEmpty(sessionToken))
            {
                // _clientToUse is static and shared by every instance and user. The token written
                // here goes onto default headers that all later requests on this client send.
                var defaultRequestHeaders = _clientToUse.DefaultRequestHeaders;
                // The app header is added only when missing. The session header is replaced
                // whenever it holds another token, so the given sessionToken is the one sent.
                if (!defaultRequestHeaders.Contains(APP_HEADER_NAME))
                {
                    defaultRequestHeaders.TryAddWithoutValidation(APP_HEADER_NAME, APP_KEY.ToString());
                }
                IEnumerable<string> currentToken;
                if (!defaultRequestHeaders.TryGetValues(SESSION_HEADER_NAME, out currentToken) || string.Join(",", currentToken) != sessionToken)
                {
                    defaultRequestHeaders.Remove(SESSION_HEADER_NAME);
                    defaultRequestHeaders.TryAddWithoutValidation(SESSION_HEADER_NAME, sessionToken);
                }
            }
            return _clientToUse;
        }

        /// <summary>
        /// This helper method will remove extraneous '"' characters that are added when you call HttpClient.ReadAsStringAsync
        /// when the string response is double encoded
        /// </summary>
        /// <param name="doubleEncodedString">The double encoded string</param>
        /// <returns>A valid string</returns>
        private string GetJSONFromDoubleEncodedString(string doubleEncodedString)
        {
            // Only a body that both starts and ends with a quote is unwrapped. Example:
            // "{\"a\":1}" becomes {"a":1}.
            Match match = Regex.Match(doubleEncodedString, "^\"(.*)\"$");
            if (match.Success && match.Groups.Count == 2)
            {
                // Every backslash is removed, not only the escaping ones, so legitimate escapes
                // inside values are stripped as well.
                return match.Groups[1].Value.Replace("\\", "");
            }
            else
            {
                return doubleEncodedString;
            }
        }

        /// <summary>
        /// This helper method will remove unicode characters that get returned when certain values are set to null
        /// </summary>
        /// <param name="doubleEncodedString">The invalid unicode string</param>
        /// <returns>A string without unicode characters</returns>
        private string GetJSONFromInvalidUnicodeString(string invalidUnicodeString)
        {
            // This replaces the bare text u0027 anywhere in the body, including inside ordinary
            // values.
            invalidUnicodeString = invalidUnicodeString.Replace("u0027", "'");
            return invalidUnicodeString;
        }
        /// <summary>
        /// This method will check the return code from CloudServices and if not a success
        /// code, a WorkstationWebException will be thrown
        /// </summary>
        /// <param name="ssoResponse">The sso return object</param>
        private void EnsureSuccessCode(SSOResponseWrapper ssoResponse)
        {
            // A null response object throws NullReferenceException here rather than
            // WorkstationWebException.
            if (ssoResponse.Code == SSOCode.Success || ssoResponse.Code == SSOCode.SuccessGettingUserInfo)
                return;
            var error = new RestError();
            error.Code = ssoResponse.Code.ToString();
            error.Message = ssoResponse.Message;
            switch (ssoResponse.Code)
            {
                case SSOCode.SingleSignOnError:
                    error.IServerCode = RestIServerErrorCode.LOGIN_FAILURE;
                    break;
                case SSOCode.IncorrectLogin:
                    error.IServerCode = RestIServerErrorCode.LOGIN_FAILURE;
                    break;
                case SSOCode.MissingParameter:
                    error.IServerCode = RestIServerErrorCode.INCORRECT_PARAMETERS;
                    break;
                // Codes not listed here keep the default IServerCode but still throw.
                default:
                    break;
            }
            throw new WorkstationWebException(error);
        }
        /// <summary>
        /// Retrieves a connection token based on the email address. Will auto login if required
        /// </summary>
        /// <param name="cloudSettingsDTO">The Cloud settings</param>
        /// <returns>a valid sso token to use</returns>
        private async Task<string> GetConnection(CloudManagementSettingsDTO cloudSettings)
        {
            string currentSession = null;
            if (cloudSettings == null)
            {
                throw new ArgumentNullException(nameof(cloudSettings), "The Cloud Settings are not defined");
            }
            if (string.IsNullOrEmpty(cloudSettings.ServerURL))
            {
                throw new ArgumentException("The Server URL cannot be null or empty", "ServerURL");
            }
            if (String.IsNullOrEmpty(cloudSettings.Email))
            {
                throw new ArgumentException("A valid user email required", "Email");
            }
            string key = cloudSettings.Email;
            // A cached token is trusted as-is. Expiry is detected only later by RetryTask, through
            // a 401 or a session error code.
            lock (_connections)
            {
                _connections.TryGetValue(key, out currentSession);
            }
            if (currentSession == null)
            {
                // try logging in automatically
                string response = await CreateSession(cloudSettings);
                currentSession = response;
            }
            return currentSession;
        }
        /// <summary>
        /// Will determine if an error message is recovable
        /// </summary>
        /// <param name="httpCode">The http code returned</param>
        /// <param name="restError">The rest error object returned</param>
        /// <returns>True for recoveable errors</returns>
        private bool ShouldRetry(HttpStatusCode httpCode, RestError restError, HttpMethod httpVerb)
        {
            // any HTTP 401 errors we should just retry
            if (httpCode == HttpStatusCode.Unauthorized)
                return true;
            // if the server returns a GatewayTimout (i.e. Server timed out) and its a GET then retry 
            if (httpCode == HttpStatusCode.GatewayTimeout && httpVerb == HttpMethod.Get)
                return true;
            if (restError != null)
            {
                // Session errors can arrive with any HTTP status. These two codes trigger a fresh
                // sign-in and a retry for both GET and POST.
                if (restError.IServerCode == RestIServerErrorCode.NOT_LOGGED_IN || restError.IServerCode == RestIServerErrorCode.INVALID_SESSION)
                {
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// private method to do the actual retry for the main Task<HttpReponse>
        /// </summary>
        /// <typeparam name="DTOObject">The DTO object expected</typeparam>
        /// <param name="cloudSettings">The CloudSettings DTO</param>
        /// <param name="taskCall">The delegate for the main async call</param>
        /// <param name="cancelToken">The cancellation token for the http request</param>
        /// <param name="cacheKey">The cache key value</param>
        /// <param name="maxRetries">The number of retries to perform</param>
        /// <returns>The required DTO object returned by the async method</returns>
        private async Task<DTOObject> RetryTask<DTOObject>(CloudManagementSettingsDTO cloudSettings, Func<Task<HttpResponseMessage>> taskCall, CancellationToken cancelToken, string cacheKey, HttpMethod httpVerb, int maxRetries = NUMBER_OF_RETRIES)
        {
            HttpStatusCode lastErrorCode = HttpStatusCode.Unused;
            HttpResponseMessage response = null;
            RestError error = null;
            // Loop bound is inclusive, so maxRetries = 3 allows up to four attempts in total: the
            // first call plus three retries.
            for (var currentRetry = 0; currentRetry <= maxRetries; currentRetry++)
            {
                try
                {
                    response = await taskCall();
                }
                catch (OperationCanceledException oce)
                {
                    // if the token thats canceleed is not the cancel token  from
                    // a cancellation process then this must have been a request timeout
                    // so treat it as things should be retried
                    if (oce.CancellationToken != cancelToken)
                        response = new HttpResponseMessage(HttpStatusCode.GatewayTimeout);
                    else
                        throw oce;
                }
                // Only the status of the latest attempt is kept. After the loop,
                // EnsureSuccessStatusCode reports that last response only.
                lastErrorCode = response.StatusCode;

                var responseString = string.Empty;
                if (response.Content != null)
                {
                    responseString = await response.Content.ReadAsStringAsync();
                }
                // json wrappers
                if (response.IsSuccessStatusCode)
                {
                    var responseObj = JsonConvert.DeserializeObject<CloudResponse<DTOObject>>(responseString);
                    // A success with an empty or "null" body deserializes to null, and the caller
                    // then gets default(DTOObject) rather than an exception.
                    return responseObj == null ? default(DTOObject) : responseObj.Data;
                }
                else
                {
                    try
                    {
                        var response1 = JsonConvert.DeserializeObject<CloudResponse<DTOObject>>(responseString);
                        // This is overwritten on every failed attempt. If a later failure body has
                        // no RestError, it resets to null, and the final exception comes from the
                        // HTTP status instead.
                        error = response1?.RestError;
                    } catch (Exception e)
                    {
                        _logger.Debug(str => str("Error response is not a json string message{0}" , responseString) , e);
                    }
                }
                // Retries also stop as soon as the caller has asked to cancel, even when the error
                // would otherwise be retryable.
                if (ShouldRetry(lastErrorCode, error, httpVerb)
                    && !cancelToken.IsCancellationRequested)
                {
                    // Dropping the cached token makes the next attempt's GetConnection call
                    // CreateSession again, so each retry signs in afresh. This runs for the GET
                    // timeout case too.
                    lock (_connections)
                    {
                        _connections.Remove(cacheKey);
                    }
                    // The delay grows linearly with the attempt index. With RETRY_DELAY_MM = 1000,
                    // waits run 0, 1000 and 2000 ms before attempts two to four. The first retry
                    // is immediate, because currentRetry is 0 there.
                    await Task.Delay(RETRY_DELAY_MM * currentRetry);
                    continue;
                }
                break;
            }
            // if we have an Workstation rest error object pass it along
            if (error != null)
            {
                throw new WorkstationWebException(error);
            }
            response.EnsureSuccessStatusCode();
            return default(DTOObject);
        }
        #endregion
    }
}
