/*
 * Wraps the HTTP traffic to a REST server per environment. It keeps one cached HTTP client and one
 * set of session tokens for each environment id, creates sessions when they are needed, and sends
 * JSON, form and multipart requests through them. The public Get, Post, Put, Patch and Delete
 * overloads lead into private *Base methods. These check the connection status, build the URI and
 * request, get a client with a session through GetClientWithSession, call SendWithRetryAsync and
 * deserialize the body. The retry and disconnect rules live in ShouldRetry and
 * ShouldMarkDisconnected, which GetClient wires into every client. The shared dictionaries are
 * guarded by locking on the dictionaries themselves.
 */
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.DTO;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Converters;
using Workstation.Model.Services.Infrastructures;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.Utils.Secure;
using Workstation.View.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Extensions;
using Workstation.Model.Enums;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;

using ILog = Common.Logging.ILog;
using System.Net;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// One instance holds all per-environment clients, tokens and in-flight session tasks. Callers
    /// that share an instance share those caches.
    /// </summary>
    public class RestService : IRestService
    {
        #region Fields
        /// <summary>
        /// Static, so every instance shares one logger. Each constructor call assigns it again from
        /// the runtime type's full name.
        /// </summary>
        private static ILog _logger;
        /// <summary>
        /// Only its ApplicationType is read here, and it is sent as the applicationType session
        /// parameter.
        /// </summary>
        private readonly IApplicationData _applicationData;

        #endregion

        #region Constants

        /// <summary>
        /// Carries the session token. SetSessionTokens puts it on the client's default headers,
        /// ParseTokens reads it from the create-session response, and OnBeforeRetry reads it from a
        /// failed request to see whether the token it carried is still the cached one.
        /// </summary>
        public static readonly string SESSION_HEADER_NAME = "X-EVRELOR-AuthToken";
        /// <summary>
        /// Response header that GetIdentityToken reads after posting to the identity-token
        /// endpoint.
        /// </summary>
        private const string IDENTITY_HEADER_NAME = "X-EVRELOR-IdentityToken";
        private const string SESSION_ID_COOKIE_NAME = "JSESSIONID";
        /// <summary>
        /// GetHttpRequestMessage adds this header, holding project.Id, to any request made with a
        /// project whose Id is not empty.
        /// </summary>
        private const string PROJECT_SESSION_HEADER_NAME = "X-EVRELOR-ProjectID";
        /// <summary>
        /// Added with the value XMLHttpRequest to every client in GetClient. CloseSession removes
        /// it before the SAML logout GET.
        /// </summary>
        private const string REQUESTED_WITH_HEADER_NAME = "X-Requested-With";
        private const string PAGINATION_SIZE_HEADER_NAME = "x-evrelor-total-count";
        /// <summary>
        /// Besides the process-wide connection limit set in the constructor, this value is also
        /// sent as both maxSearch and workingSet in GetNewSessionParameters.
        /// </summary>
        private readonly int MAX_NUMBER_CONCURRENT_CONNECTIONS = 6; //This number is the web application REST client maximum concurrent connections.
        /// <summary>
        /// Joins the numeric status code and the reason phrase when ThrowErrorException fills in a
        /// missing error message, giving for example "404 Not Found".
        /// </summary>
        private readonly string ERROR_DELIMITER = " ";
        #endregion

        #region Properties
        /// <summary>
        /// Keyed by EnvironmentDTO.Id. The key DEFAULT_SHARED_CLIENT_ID (-1) is reserved for the
        /// unauthenticated shared client. Entries are created lazily by GetClient and dropped by
        /// RemoveClient. Reads and writes lock on the dictionary.
        /// </summary>
        protected Dictionary<int, WorkstationHttpClient> _cachedClients = new Dictionary<int, WorkstationHttpClient>();
        //Cached tokens is per environment. If the application-context is none, tokens are per environment, so it is sent in all the requests.
        private Dictionary<int, RestSecurityTokens> _cachedTokens = new Dictionary<int, RestSecurityTokens>();
        /// <summary>
        /// Holds the in-flight session-creation task per environment id, so concurrent callers
        /// await one task instead of each opening a session. CreateConcurrentSession owns the adds
        /// and removals, under a lock on this dictionary.
        /// </summary>
        private Dictionary<int, Task> _runningSessionTasks = new Dictionary<int, Task>();
        /// <summary>
        /// Used to ask the UI for a browser-based login dialog in SAML and Trusted mode. The dialog
        /// answers through a callback rather than a return value.
        /// </summary>
        readonly GalaSoft.MvvmLight.Messaging.IMessenger _messengerInstance;
        /// <summary>
        /// Supplies the five locales whose LCIDs are sent when a session is created.
        /// </summary>
        readonly Workstation.ViewModel.Services.IGlobalizationService _globalizationService;
        readonly Workstation.ViewModel.Services.ILocalizedConstantsService _localizedConstantsService;
        readonly Workstation.ViewModel.Services.ISettings _settings;

        //-------Serializers.

        private Converters.EVRELORObjectConverter _evrelorObjectConverter = new Converters.EVRELORObjectConverter();
        /// <summary>
        /// Both converter instances are created once and reused for every deserialization that
        /// passes them along.
        /// </summary>
        private Converters.UserOrGroupConverter _userOrGroupConverter = new Converters.UserOrGroupConverter();

        //-------Services
        private Workstation.ViewModel.Services.IEnvironmentService _envService;
        /// <summary>
        /// Creates the RestHttpClient instances that GetClient and its hooks configure.
        /// </summary>
        private IClientFactory _clientFactory;
        #endregion


        #region Constructor
        /// <summary>
        /// All dependencies are stored as given. Setting ServicePointManager.DefaultConnectionLimit
        /// changes a process-wide default, so it affects every HTTP connection the process opens
        /// afterwards, not only the ones from this class.
        /// </summary>
        public RestService(Workstation.ViewModel.Services.IEnvironmentService envService, Workstation.Model.Services.Infrastructures.IClientFactory clientFactory, GalaSoft.MvvmLight.Messaging.IMessenger messengerInstance, Workstation.ViewModel.Services.IGlobalizationService globalizationService, Workstation.ViewModel.Services.ILocalizedConstantsService localizedConstantsService, IApplicationData applicationData, Workstation.ViewModel.Services.ISettings settings)
        {
            _clientFactory = clientFactory;
            _messengerInstance = messengerInstance;
            _globalizationService = globalizationService;
            _localizedConstantsService = localizedConstantsService;
            _settings = settings;
            _applicationData = applicationData;
            // The same limit of 6 is declared to the server as maxSearch and workingSet, which
            // keeps client concurrency and the session settings equal.
            ServicePointManager.DefaultConnectionLimit = MAX_NUMBER_CONCURRENT_CONNECTIONS;
            _logger = LogManager.GetLogger(this.GetType().FullName);
            _envService = envService;
        }


        #endregion

        #region Client Factories

        /// <summary>
        /// Used as a synthetic environment id for the shared client. It cannot clash with a real
        /// environment, because an Id of 0 is rejected and -1 is reserved here.
        /// </summary>
        private const int DEFAULT_SHARED_CLIENT_ID = -1;

        /// <summary>
        /// Guard used by every project-scoped overload. It throws ArgumentException when the
        /// environment is missing or has Id 0, or when the project is missing or has an empty Id.
        /// </summary>
        private void EnsureEnvAndProjectAreValid(EnvironmentDTO env, ProjectDTO project)
        {
            if (env == null || env.Id == 0)
                throw new ArgumentException("The Environment is required to generate the Project Connection ID", "env");

            if (project == null || string.IsNullOrEmpty(project.Id))
                throw new ArgumentException("The Project is required to generate the Project Connection ID", "env");
        }

        #endregion


        #region Errors and Retries

        /// <summary>
        /// Turns a failed response into an exception and can also mark the environment
        /// disconnected. The header error takes priority over the body error. The disconnect runs
        /// fire-and-forget, so the throw is not delayed by it. Passing a null environment, as the
        /// unauthenticated calls do, skips the disconnect check entirely.
        /// </summary>
        private async Task ThrowErrorException(HttpResponseMessage responseMessage, string contentResponse, EnvironmentDTO affectedEnv, bool disconnectOnError = true)
        {
            RestError restError = null;

            if (restError == null)
                restError = TryGetErrorFromHeaders(responseMessage.Headers);

            if (restError == null)
                restError = await responseMessage.TryGetErrorFromContent(contentResponse);

            if (affectedEnv != null & disconnectOnError)
            {
                // Uses the same rules as the client's completion hook, so a 502 or 401 seen during
                // login disconnects the environment just as it would on a normal request.
                if (ShouldMarkDisconnected(responseMessage.StatusCode, restError, responseMessage.RequestMessage.Method, affectedEnv))
                    _envService.DisconnectFromEnvironment(affectedEnv).RunAsyncNoAwait();
            }

            if (restError != null)
            {
                // Example: an error taken from the body with no message, on a 404 with reason "Not
                // Found", gets the message "404 Not Found".
                if (restError.Message == null)
                    restError.Message = $"{(int?)responseMessage?.StatusCode}{ERROR_DELIMITER}{responseMessage.ReasonPhrase}";

                throw new WorkstationWebException(restError, affectedEnv);
            }
            else
            {
                // This branch runs only for non-success responses with no recognizable error.
                // EnsureSuccessStatusCode therefore throws, and the environment details are
                // attached before the exception is rethrown unchanged.
                try { responseMessage.EnsureSuccessStatusCode(); }
                catch (Exception e)
                {
                    e.AddExceptionDetails(affectedEnv);
                    throw;
                }
            }
        }
        /// <summary>
        /// Set as the client's ShouldRetryPredicate in GetClient, and also consulted by
        /// ShouldMarkDisconnected. It returns true for a GET that hit a gateway timeout, for a 401
        /// under Basic, for an HTML body on a 200 under Trusted, and for any of the listed session
        /// or authentication errors. It returns false when the environment is already Disconnected
        /// or NotApplicable.
        /// </summary>
        private bool ShouldRetry(HttpStatusCode httpCode, RestError restError, HttpMethod httpVerb, EnvironmentDTO environmentDTO)
        {
            //If the connection was dropped, it should not retry
            if (environmentDTO.Status == ConnectionStatus.Disconnected || environmentDTO.Status == ConnectionStatus.NotApplicable)
                return false;

            // Only GETs are retried on a 504. Example: a POST that gets a 504 with no RestError
            // falls through every check and returns false.
            if (httpCode == HttpStatusCode.GatewayTimeout && httpVerb == HttpMethod.Get)
                return true;

            //This will handle any case where the tokens don't work
            AuthenticationMode authMode = environmentDTO.AuthenticationMode;
            // Basic sessions carry no error body to inspect, so a bare 401 is treated as an
            // expired session and retried after OnBeforeRetry renews it.
            if (authMode == AuthenticationMode.Basic && httpCode == HttpStatusCode.Unauthorized)
                return true;

            if (restError != null)
            {
                // Under Trusted mode, an HTML page arriving where JSON was expected, with status
                // 200, is taken as a lapsed session and retried.
                if (authMode == AuthenticationMode.Trusted &&
                    httpCode == HttpStatusCode.OK &&
                    restError.IServerCode == RestIServerErrorCode.UNEXPECTED_HTML_RESPONSE)
                    return true;

                // Handle Session Timeout
                if (restError.IServerCode == RestIServerErrorCode.NOT_LOGGED_IN ||
                    restError.IServerCode == RestIServerErrorCode.INVALID_SESSION)
                    return true;

                // The string error codes are compared in addition to the numeric server codes
                // above, so either form of a session failure triggers a retry.
                if (restError.Code == RestErrorConstants.ERR_AUTHENTICATION ||
                    restError.Code == RestErrorConstants.ERR_AUTHENTICATION_SESSION_NOT_FOUND ||
                    restError.Code == RestErrorConstants.ERR_TOKEN_EXPIRED ||
                    restError.Code == RestErrorConstants.ERR_SESSION_INVALIDORTIMEOUT)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Used by the client's completion hook and by ThrowErrorException. Order matters: 200 and
        /// 204 return false first, 502 and 401 return true, and known connection failures return
        /// true. Without an error body, 503 returns true and 504 false. Anything left falls back to
        /// ShouldRetry, so a retryable session error also marks the environment disconnected.
        /// </summary>
        private bool ShouldMarkDisconnected(HttpStatusCode httpCode, RestError restError, HttpMethod httpVerb, EnvironmentDTO environmentDTO)
        {
            // Because this check comes first, a Trusted-mode HTML page on a 200 never disconnects,
            // even though ShouldRetry would return true for it.
            if (httpCode == HttpStatusCode.OK
                || httpCode == HttpStatusCode.NoContent) return false;

            if (httpCode == HttpStatusCode.BadGateway ||
                httpCode == HttpStatusCode.Unauthorized) return true;

            if (restError != null)
            {
                if (restError.Code == RestErrorConstants.ERR_ISERVER_UNREACHABLE) //Rest Error Crash
                    return true;

                // The message texts are compared exactly and case-sensitively, so any change in
                // the wording the server sends stops matching.
                if (restError.Message == "Connection refused: connect")
                    return true;

                if (restError.Message == "Connection timed out: connect") //Rest Error Timeout
                    return true;
            }
            else
            {
                // These two status checks apply only when no RestError could be parsed. A 503 that
                // carries an error body is judged by the body and by ShouldRetry instead.
                if (httpCode == HttpStatusCode.ServiceUnavailable)
                    return true;
                if (httpCode == HttpStatusCode.GatewayTimeout)
                    return false;
            }

            // Example: a 500 whose error code is ERR_TOKEN_EXPIRED matches nothing above, but
            // ShouldRetry returns true for it, so the environment is marked disconnected.
            if (ShouldRetry(httpCode, restError, httpVerb, environmentDTO))
                return true;

            return false;
        }

        /// <summary>
        /// Reads the task error code and failure message headers, taking the first value of each.
        /// It returns null only when both are absent or empty. A missing header leaves its field as
        /// an empty string rather than null.
        /// </summary>
        private RestError TryGetErrorFromHeaders(HttpResponseHeaders headers)
        {
            RestError newError = null;
            IEnumerable<string> headerValues;
            string newErrorCode = string.Empty;
            string newErrorMessage = string.Empty;

            if (headers.TryGetValues("X-EVRELOR-TaskErrorCode", out headerValues))
            {
                newErrorCode = headerValues.FirstOrDefault();
            }

            if (headers.TryGetValues("X-EVRELOR-TaskFailureMsg", out headerValues))
            {
                newErrorMessage = headerValues.FirstOrDefault();
            }

            if (!string.IsNullOrEmpty(newErrorCode) || !string.IsNullOrEmpty(newErrorMessage))
                newError = new RestError() { Code = newErrorCode, Message = newErrorMessage };

            return newError;
        }

        /// <summary>
        /// Set as the client's CallbackBeforeRetry. It compares the token the failed request
        /// carried with the cached one. Only when they match does it drop the cached tokens and
        /// reset the client. If another caller already renewed the session, the tokens differ and
        /// the fresh ones are kept. In both cases it then goes through CreateConcurrentSession,
        /// which creates a session only if no tokens are cached.
        /// </summary>
        private Task OnBeforeRetry(RestHttpClient restHttpClient, HttpRequestMessage request)
        {
            var sessionTokenHeader = request.Headers.TryGetValue(SESSION_HEADER_NAME);
            // SessionDTO is the environment last bound to this client, set in GetClient and
            // overwritten by SetSessionTokens on each new session.
            EnvironmentDTO env = restHttpClient.SessionDTO;

            //It is important to reset the restHttpClient so it doesn not sends any undesired tokens
            RestSecurityTokens currentSessionTokens = GetSessionTokens(env);
            if (currentSessionTokens?.AuthenticationToken == sessionTokenHeader)
            {
                RemoveCachedTokens(env);
                // Resetting replaces the inner client, so the stale token header and cookies are
                // not sent again with the retried request.
                ResetRestClient(restHttpClient);
            }

            //try to create session
            return CreateConcurrentSession(env);
        }

        #endregion

        #region Session Management

        /// <summary>
        /// Public entry point. Failures may disconnect the environment, unlike
        /// TestEnvironmentSettings, which passes false.
        /// </summary>
        public Task<RestSecurityTokens> CreateSession(EnvironmentDTO env, WorkstationHttpClient currentClient = null)
        {
            return CreateSession(env, true, null, currentClient);
        }

        /// <summary>
        /// Sends a dialog request through the messenger and waits on a TaskCompletionSource that
        /// only the dialog's callback completes. TrySetResult ignores a second callback. The tokens
        /// come back exactly as the callback passed them, including null, which
        /// TestEnvironmentSettings reports as a user cancel.
        /// </summary>
        private async Task<RestSecurityTokens> CreateSAMLSession(EnvironmentDTO env)
        {
            TaskCompletionSource<RestSecurityTokens> callBackTask = new TaskCompletionSource<RestSecurityTokens>();

            var sessionParameters = GetNewSessionParameters(env);

            // The session parameters go to the dialog so the browser-based login can create the
            // session with the same locales and limits.
            var msg = new CreateBrowserBasedAuthDialogMessage(string.Empty, (tokens) => { callBackTask.TrySetResult(tokens); }, env, sessionParameters);

            _messengerInstance.Send(msg);

            RestSecurityTokens restSecurityTokens = await callBackTask.Task;

            return restSecurityTokens;
        }

        /// <summary>
        /// Two steps. First the browser dialog supplies tokens, which are installed on the client
        /// with cookies added (skipCookies false). Then a normal create-session POST goes out
        /// carrying them. The new token parsed from that POST's response is what this method
        /// returns, and the caller stores it.
        /// </summary>
        private async Task<RestSecurityTokens> CreateTrustedSession(EnvironmentDTO env, bool disconnectOnError = true)
        {
            TaskCompletionSource<RestSecurityTokens> callBackTask = new TaskCompletionSource<RestSecurityTokens>();

            var sessionParameters = GetNewSessionParameters(env);

            var msg = new CreateBrowserBasedAuthDialogMessage(string.Empty, (tokens) => { callBackTask.TrySetResult(tokens); }, env, sessionParameters);

            _messengerInstance.Send(msg);

            RestSecurityTokens restSecurityTokens = await callBackTask.Task;

            SetSessionTokens(env, restSecurityTokens, false);

            var sessionParametersContent = new FormUrlEncodedContent(sessionParameters);
            // Goes through the non-retrying PostAsync. A retry here would call back into session
            // creation for the same environment.
            HttpResponseHeaders headers = await PostAsync(AdminRestServicesURI.CreateSession, env, sessionParametersContent, disconnectOnError);

            // Returns null if the response lacks the session header or the client has no cookie
            // container. SetSessionTokens then caches null, so the next request tries to create a
            // session again.
            restSecurityTokens = ParseTokens(env, headers);

            return restSecurityTokens;
        }

        /// <summary>
        /// Sets a Basic Authorization header on the cached client's default headers only around the
        /// create-session POST, then clears it. Requests made later go out with the session token
        /// instead.
        /// </summary>
        private async Task<RestSecurityTokens> CreateBasicSession(EnvironmentDTO env, bool disconnectOnError = true)
        {
            string password = env.EncryptedPassword.DecryptToUnsecureString();

            WorkstationHttpClient clientToUse = GetClient(env);

            // Sends a GET to the server root before authenticating. Its response is not inspected.
            await clientToUse.GetAsync(env.DossierServerURL); //does a GET request to server root.

            // Adds the basic authentication to the session to create session.
            byte[] userNameBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", env.UserName, password));
            clientToUse.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(userNameBytes));

            var sessionParametersContent = new FormUrlEncodedContent(GetNewSessionParameters(env));
            HttpResponseHeaders headers = await PostAsync(AdminRestServicesURI.CreateSession, env, sessionParametersContent, disconnectOnError, clientToUse);

            // Removes the basic authentication.
            clientToUse.DefaultRequestHeaders.Authorization = null;

            return ParseTokens(env, headers);
        }

        /// <summary>
        /// Builds the nine form fields sent with every create-session call. Numbers are sent as
        /// strings, with the locales as LCIDs, such as 1033 for en-US. It returns a new list each
        /// time, so callers can append credentials without affecting each other.
        /// </summary>
        private List<KeyValuePair<string, string>> GetNewSessionParameters(EnvironmentDTO env)
        {
            var request = new
            {
                loginMode = ((int)env.AuthenticationMode).ToString(),
                maxSearch = MAX_NUMBER_CONCURRENT_CONNECTIONS,
                workingSet = MAX_NUMBER_CONCURRENT_CONNECTIONS,
                applicationType = ((int)_applicationData.ApplicationType).ToString(),
                metadataLocale = _globalizationService.MetadataLocale.LCID.ToString(),
                warehouseDataLocale = _globalizationService.WarehouseDataLocale.LCID.ToString(),
                displayLocale = _globalizationService.DisplayLocale.LCID.ToString(),
                messagesLocale = _globalizationService.MessagesLocale.LCID.ToString(),
                numberLocale = _globalizationService.NumberLocale.LCID.ToString()
            };

            return new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("loginMode", request.loginMode),
                    new KeyValuePair<string, string>("maxSearch", request.maxSearch.ToString()),
                    new KeyValuePair<string, string>("workingSet", request.workingSet.ToString()),
                    new KeyValuePair<string, string>("applicationType", request.applicationType.ToString()),
                    new KeyValuePair<string, string>("metadataLocale", request.metadataLocale),
                    new KeyValuePair<string, string>("warehouseDataLocale", request.warehouseDataLocale),
                    new KeyValuePair<string, string>("displayLocale", request.displayLocale),
                    new KeyValuePair<string, string>("messagesLocale", request.messagesLocale),
                    new KeyValuePair<string, string>("numberLocale", request.numberLocale)
            };
        }

		/// <summary>
		/// Dispatches on the authentication mode. Standard, LDAP and any unlisted mode post
		/// username and password as form fields. Standard can also request a password change.
		/// Kerberos posts no credentials at all. Basic, SAML and Trusted are delegated and return
		/// early after their tokens are stored. Only the form-posting modes reach the shared POST
		/// at the end.
		/// </summary>
		private async Task<RestSecurityTokens> CreateSession(EnvironmentDTO env, bool disconnectOnError, string newEncryptedPassword = null, WorkstationHttpClient clientToUse = null)
		{
			// Decrypted for every mode, but only the Standard, LDAP and default branches read it.
			// Basic decrypts the password again itself.
			string password = env.EncryptedPassword.DecryptToUnsecureString();

			RestSecurityTokens newTokenSessions = null;
			List<KeyValuePair<string, string>> parameters = GetNewSessionParameters(env);

			switch (env.AuthenticationMode)
			{
				case AuthenticationMode.Standard:
					parameters.Add(new KeyValuePair<string, string>("username", env.UserName));
					parameters.Add(new KeyValuePair<string, string>("password", password));
					// Used by TestEnvironmentSettings. The server receives the current password
					// plus newPassword and changePassword=true in the same login request.
					if (newEncryptedPassword != null)
					{
						string newUnencryptedPassword = newEncryptedPassword.DecryptToUnsecureString();
						parameters.Add(new KeyValuePair<string, string>("newPassword", newUnencryptedPassword));
						parameters.Add(new KeyValuePair<string, string>("changePassword", "true"));
					}
					break;
				case AuthenticationMode.LDAP:
					parameters.Add(new KeyValuePair<string, string>("username", env.UserName));
					parameters.Add(new KeyValuePair<string, string>("password", password));
					break;
				case AuthenticationMode.Basic:
					newTokenSessions = await CreateBasicSession(env, disconnectOnError);
					SetSessionTokens(env, newTokenSessions);
					return newTokenSessions;

				case AuthenticationMode.Kerberos:
					// Every cookie for the server URL is expired first, so the login starts
					// without an earlier session cookie. The handler built in GetRequestHandler
					// has UseDefaultCredentials set, so the process's Windows credentials are
					// offered in place of a form password.
					CleanCookie(env);
					break;
				case AuthenticationMode.SAML:
					newTokenSessions = await CreateSAMLSession(env);
					SetSessionTokens(env, newTokenSessions);
					return newTokenSessions;
				case AuthenticationMode.Trusted:
					newTokenSessions = await CreateTrustedSession(env, disconnectOnError);
					SetSessionTokens(env, newTokenSessions);
					return newTokenSessions;

				default:
					parameters.Add(new KeyValuePair<string, string>("username", env.UserName));
					parameters.Add(new KeyValuePair<string, string>("password", password));
					break;
			}

			var sessionParametersContent = new FormUrlEncodedContent(parameters);
			HttpResponseHeaders headers = await PostAsync(AdminRestServicesURI.CreateSession, env, sessionParametersContent, disconnectOnError, clientToUse);

			newTokenSessions = ParseTokens(env, headers);
			// skipCookies is true because ParseTokens took these cookies from the cached client's
			// own container, where they already are.
			SetSessionTokens(env, newTokenSessions, true);

			return newTokenSessions;
		}
        /// <summary>
        /// Installs tokens for an environment. The session header is replaced, not added a second
        /// time. The client is bound to this environment, and unless skipCookies is set the cookies
        /// are merged in. The token cache is updated even when tokens is null, which clears the
        /// cached session for this environment.
        /// </summary>
        public void SetSessionTokens(EnvironmentDTO env, RestSecurityTokens tokens, bool skipCookies = false)
        {
            if (tokens != null)
            {
                WorkstationHttpClient client = GetClient(env);

                // Remove before TryAddWithoutValidation is needed because header collections allow
                // several values. Without it, an old and a new token would both be sent.
                client.DefaultRequestHeaders.Remove(SESSION_HEADER_NAME);
                client.DefaultRequestHeaders.TryAddWithoutValidation(SESSION_HEADER_NAME, tokens.AuthenticationToken);

                // Logic to only overwrite session data when a new session is created
                if (client is RestHttpClient)
                    (client as RestHttpClient).SessionDTO = env;

                // Skipped when the client has no cookie container or the tokens carry no cookies.
                // In that case only the header and the cache change.
                if (!skipCookies && (client.CookieContainer != null && tokens.SessionCookies != null))
                {
                    //cleaning the existing cookies before adding the new ones.
                    CleanCookie(env, tokens.SessionCookies);
                    client.CookieContainer.Add(tokens.SessionCookies);
                }
            }
            UpdateCachedTokens(env, tokens);
        }

        /// <summary>
        /// Expires cookies held for the environment's server URL by setting Expires one day in the
        /// past. With no new cookies, every cookie for that URL is expired. With new cookies, only
        /// existing cookies that share a name, path and domain with a new one but are not equal to
        /// it are expired. Example: an old JSESSIONID with value A is expired when a JSESSIONID
        /// with value B arrives for the same path and domain. Unlike GetClient, it does nothing
        /// when no client is cached.
        /// </summary>
        private void CleanCookie(EnvironmentDTO environmentDTO, CookieCollection newCookies = null)
        {
            WorkstationHttpClient client = GetCachedClient(environmentDTO);

            if (client != null)
            {
                var allCookies = client.CookieContainer.GetCookies(new Uri(environmentDTO.DossierServerURL));
                var newCookiesEnum = newCookies?.OfType<Cookie>();
                DateTime expiredDate = DateTime.Now.Subtract(TimeSpan.FromDays(1));
                foreach (Cookie cookie in allCookies)
                {
                    if (newCookiesEnum == null)
                    {
                        cookie.Expires = expiredDate;
                        continue;
                    }

                    var cookieIdentifier = newCookiesEnum.FirstOrDefault(c => c.Name == cookie.Name && c.Path == cookie.Path && c.Domain == cookie.Domain);
                    // Cookie.Equals compares name, value, path, domain and version, so an
                    // identical cookie is left alone and only a changed one is expired.
                    if (cookieIdentifier != null && !cookie.Equals(cookieIdentifier))
                    {
                        cookie.Expires = expiredDate;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null both when the environment has no entry and when a null was stored. Callers
        /// treat both the same way, as "no session".
        /// </summary>
        public RestSecurityTokens GetSessionTokens(EnvironmentDTO env)
        {
            lock (_cachedTokens)
            {
                if (_cachedTokens.ContainsKey(env.Id))
                    return _cachedTokens[env.Id];
            }

            return null;
        }

        /// <summary>
        /// A non-null result needs both a session header in the response and a cookie container on
        /// the cached client. Only the first header value is used. The cookies are those the
        /// container holds for the server URL, not only the ones this response set.
        /// </summary>
        private RestSecurityTokens ParseTokens(EnvironmentDTO env, HttpResponseHeaders headers)
        {
            WorkstationHttpClient client = GetClient(env);
            IEnumerable<string> sessionHeaderValues = new List<string>();
            string newSessionToken = string.Empty;
            if (headers.TryGetValues(SESSION_HEADER_NAME, out sessionHeaderValues))
            {
                newSessionToken = sessionHeaderValues.FirstOrDefault();
            }
            var cookies = client.CookieContainer?.GetCookies(new Uri(env.DossierServerURL));

            if (cookies != null && !string.IsNullOrEmpty(newSessionToken))
            {
                return new RestSecurityTokens(cookies, newSessionToken);
            }

            return null;
        }

        /// <summary>
        /// Used for calls made before any login, such as the auth-info and API-status queries. The
        /// synthetic environment carries only the id, so these requests never get a session header
        /// or a project header.
        /// </summary>
        private WorkstationHttpClient GetDefaultSharedClient()
        {
            EnvironmentDTO dto = new EnvironmentDTO { Id = DEFAULT_SHARED_CLIENT_ID };
            return GetClient(dto);
        }

        /// <summary>
        /// Creates the client for an environment on first use and returns the cached one
        /// afterwards. Creation and insertion happen inside one lock, so two threads cannot both
        /// create a client for the same id. New clients get the timeout, the retry predicate, the
        /// pre-retry callback, a completion hook that may disconnect the environment, JSON and
        /// certificate Accept types, and the X-Requested-With header.
        /// </summary>
        private WorkstationHttpClient GetClient(EnvironmentDTO env)
        {
            RestHttpClient client = null;

            lock (_cachedClients)
            {
                if (!_cachedClients.ContainsKey(env.Id))
                {
                    HttpMessageHandler messageHandler = GetRequestHandler();

                    client = _clientFactory.CreateRestClient(messageHandler);
                    client.Timeout = _settings.ClientTimeout;
                    // Binds the first environment object seen for this id. A later
                    // SetSessionTokens replaces it, and that binding is what OnBeforeRetry reads.
                    client.SessionDTO = env;
                    client.ShouldRetryPredicate = ShouldRetry; //Responsible for retrying logic
                    client.CallbackBeforeRetry = OnBeforeRetry; //Executed before retrying.
                    // Runs after a request finishes with its last status code and error. It
                    // disconnects only an environment that is still Connected, so repeated
                    // failures on an already-disconnected environment do not disconnect it again.
                    client.CallbackOnCompleted = async (lastErrorCode, error, httpVerb, envDTO) =>
                    {
                        //Improves performance by not evaluating all code paths when already disconnected.
                        if (envDTO.Status == ConnectionStatus.Connected && ShouldMarkDisconnected(lastErrorCode, error, httpVerb, envDTO))
                            await _envService.DisconnectFromEnvironment(envDTO);
                    };

                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-x509-user-cert"));
                    client.DefaultRequestHeaders.Add(REQUESTED_WITH_HEADER_NAME, "XMLHttpRequest");
                    _cachedClients.Add(env.Id, client);
                }
                else
                {
                    client = (RestHttpClient)_cachedClients[env.Id];
                }
            }

            return client;
        }

        /// <summary>
        /// Lookup only: returns null when no client exists and never creates one. CleanCookie and
        /// CloseSession rely on this, so that clearing or closing does not create a client.
        /// </summary>
        private WorkstationHttpClient GetCachedClient(EnvironmentDTO env)
        {
            RestHttpClient client = null;

            lock (_cachedClients)
            {
                if (_cachedClients.ContainsKey(env.Id))
                {
                    client = (RestHttpClient)_cachedClients[env.Id];
                }
            }

            return client;
        }

        /// <summary>
        /// Each call returns a new handler. With Revalidate, cached responses are checked with the
        /// server before use, and UseDefaultCredentials lets Windows-integrated authentication such
        /// as Kerberos answer challenges.
        /// </summary>
        private HttpMessageHandler GetRequestHandler()
        {
            HttpMessageHandler messageHandler = new WebRequestHandler
            {
                CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Revalidate),
                UseDefaultCredentials = true
            };
            return messageHandler;
        }

        /// <summary>
        /// Every authenticated request goes through here. It makes sure a session exists for the
        /// environment, waiting on one in progress if needed, and then returns the cached client.
        /// </summary>
        private async Task<WorkstationHttpClient> GetClientWithSession(EnvironmentDTO env)
        {
            WorkstationHttpClient clientToUse = GetClient(env);
            await CreateConcurrentSession(env, clientToUse);
            return clientToUse;
        }

        /// <summary>
        /// Effectively helps create session by reusing existing tokens, or creating a session when there are no tokens.
        /// </summary>
        /// <param name="clientToUse"></param>
        /// <param name="env"></param>
        /// <returns></returns>
        private async Task CreateConcurrentSession(EnvironmentDTO env, WorkstationHttpClient clientToUse = null)
        {
            // Example: three requests start with no cached tokens. The first creates the session
            // task and records it, the other two find it and await the same task, and each removes
            // the entry once the task ends. When tokens are cached, CreateSingleSession returns a
            // completed task, which is not recorded at all.
            Task task = null;

            lock (_runningSessionTasks)
            {
                if (_runningSessionTasks.ContainsKey(env.Id))
                {
                    task = _runningSessionTasks[env.Id];
                }
                else
                {
                    // The task is started inside the lock. Only the caller that creates it decides
                    // which client is passed along. Later callers just await it.
                    task = CreateSingleSession(clientToUse, env);
                    // A task that completed synchronously, for example from cached tokens, is not
                    // recorded, so no entry is left to remove.
                    if (!task.IsCompleted)
                        _runningSessionTasks.Add(env.Id, task);
                }
            }

            // Exceptions from session creation reach every awaiting caller. The finally block
            // clears the entry even on failure, so the next request tries again instead of
            // awaiting a faulted task.
            try
            {
                // Task manages threading.
                await task;
            }
            finally
            {
                lock (_runningSessionTasks)
                {
                    _runningSessionTasks.Remove(env.Id);
                }
            }
        }

        /// <summary>
        /// Creating a session only when no tokens are cached is the rule that lets OnBeforeRetry's
        /// cache removal force a fresh login.
        /// </summary>
        private Task<RestSecurityTokens> CreateSingleSession(WorkstationHttpClient clientToUse, EnvironmentDTO env)
        {
            RestSecurityTokens currentSessionTokens = GetSessionTokens(env);
            if (currentSessionTokens == null)
            {
                return CreateSession(env, clientToUse);
            }
            else
            {
                return Task.FromResult(currentSessionTokens);
            }
        }
        /// <summary>
        /// The exception thrown when a request is refused because the environment is Disconnected
        /// or in MaintenanceMode. Its NOT_CONNECTED code tells it apart from server-side errors.
        /// </summary>
        private WorkstationWebException GetNotConnectedException(EnvironmentDTO env)
        {
            return new WorkstationWebException(new RestError()
            {
                Message = $"The environment {env.EnvironmentName} is Disconnected",
                IServerCode = RestIServerErrorCode.NOT_CONNECTED
            });
        }

        /// <summary>
        /// Drops both the cached client and the cached tokens, so the next request for this
        /// environment builds a new client and logs in again. The client object itself is only
        /// removed from the cache here.
        /// </summary>
        private void RemoveClient(EnvironmentDTO env)
        {
            lock (_cachedClients)
            {
                if (_cachedClients.ContainsKey(env.Id))
                {
                    _cachedClients.Remove(env.Id);
                }
            }

            RemoveCachedTokens(env);
        }

        /// <summary>
        /// Locks on the client instance while Reset swaps in a client built on a fresh handler.
        /// </summary>
        private void ResetRestClient(RestHttpClient restHttpClient)
        {
            lock (restHttpClient)
            {
                //Reset the HttpClient to make sure no cached tokens are contaminating the call: the new
                //inner client starts with no default headers.
                restHttpClient.Reset(GetRequestHandler());
            }
        }

        /// <summary>
        /// The indexer overwrites any earlier entry. Storing null is allowed and means "no
        /// session".
        /// </summary>
        private void UpdateCachedTokens(EnvironmentDTO env, RestSecurityTokens tokens)
        {
            lock (_cachedTokens)
            {
                _cachedTokens[env.Id] = tokens;
            }
        }

        private void RemoveCachedTokens(EnvironmentDTO env)
        {
            lock (_cachedTokens)
            {
                _cachedTokens.Remove(env.Id);
            }
        }

        #endregion

        #region HTTP Methods

        /// <summary>
        /// Logs out of an environment. It cancels pending requests and removes the client and
        /// tokens from the caches before sending the logout, so requests that start afterwards use
        /// a new client. The logout itself still goes out on the old instance. The result is an
        /// error status when no client or no tokens were cached, or when the logout call throws,
        /// since that exception is logged at debug level and not rethrown.
        /// </summary>
        public async Task<RestStatusResponse> CloseSession(EnvironmentDTO env)
        {
            RestStatusResponse status = new RestStatusResponse
            {
                Message = "No Session in memory, no request was sent",
                Status = RestStatus.Error
            };

            WorkstationHttpClient useClient = GetCachedClient(env);
            if (useClient == null)
                return status;

            RestSecurityTokens newTokenSessions = GetSessionTokens(env);


            // Cancelling before the logout request is sent ends the in-flight calls for this
            // environment, while the logout sent afterwards still goes out on the same client.
            useClient.CancelPendingRequests();
            RemoveClient(env);

            try
            {
                if (newTokenSessions == null)
                    return status;

                else if (env.AuthenticationMode == AuthenticationMode.SAML)
                {
                    // SAML logout is a plain GET without the X-Requested-With header. Other modes
                    // post an empty body through the non-retrying PostAsync, with
                    // disconnectOnError false, so a failed logout does not disconnect the
                    // environment.
                    useClient.DefaultRequestHeaders.Remove(REQUESTED_WITH_HEADER_NAME);
                    using (HttpRequestMessage request = env.DossierServerURL
                        .ToURI(AdminRestServicesURI.CloseSession, null)
                        .GetHttpRequestMessage(HttpMethod.Get))
                        await useClient.SendAsync(request);
                }
                else
                    await PostAsync(AdminRestServicesURI.CloseSession, env, new StringContent(string.Empty), false, useClient);

                status = new RestStatusResponse
                {
                    Message = "The Session was closed successfully",
                    Status = RestStatus.Success
                };
            }
            catch (Exception ex)
            {
                _logger.Debug(ex);
            }

            return status;
        }

        /// <summary>
        /// Checks the environment and project before anything else, then forwards with no query
        /// string. The cast on null picks the NameValueCollection overload.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, string jsonSerializedContent)
        {
            EnsureEnvAndProjectAreValid(env, project);

            return await PostAsync<DTOObject>(requestUrl, env, project, (NameValueCollection)null, jsonSerializedContent);
        }

        /// <summary>
        /// Environment-only variant: no project header, and an empty query collection in place of
        /// null.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, params object[] urlSegments)
        {
            return await PostAsyncBase<DTOObject>(requestUrl, env, null, new NameValueCollection(), jsonSerializedContent, urlSegments);
        }

        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues)
        {
            EnsureEnvAndProjectAreValid(env, project);

            return await PostAsyncBase<DTOObject>(requestUrl, env, project, queryStringParameters, jsonSerializedContent, pathValues);
        }

        /// <summary>
        /// The only POST overload that passes a caller's cancellation token through to the send.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, CancellationToken cancelToken, params object[] pathValues)
        {
            EnsureEnvAndProjectAreValid(env, project);

            JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
            return await PostAsyncBase<DTOObject>(requestUrl, env, project, null, queryStringParameters, jsonSerializedContent, null, evrelorConverters, cancelToken, pathValues);
        }

        /// <summary>
        /// Lets the caller add request headers and sends no project or query string.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, NameValueCollection additionalHeaders)
        {
            JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
            return await PostAsyncBase<DTOObject>(requestUrl, env, null, additionalHeaders, null, jsonSerializedContent, null, evrelorConverters, CancellationToken.None);
        }

        /// <summary>
        /// Supplies the default converters and no cancellation for the shorter overloads.
        /// </summary>
        private async Task<DTOObject> PostAsyncBase<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues)
        {
            JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
            return await PostAsyncBase<DTOObject>(requestUrl, env, project, null, queryStringParameters, jsonSerializedContent, null, evrelorConverters, CancellationToken.None, pathValues);
        }

        /// <summary>
        /// Lets the caller replace the Accept media type for this request. This overload does not
        /// run EnsureEnvAndProjectAreValid, so project may be null, and then no project header is
        /// sent.
        /// </summary>
        public async Task<DTOObject> PostAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, string jsonSerializedContent, MediaTypeWithQualityHeaderValue acceptableMediaType, params object[] pathValues)
        {
            JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
            return await PostAsyncBase<DTOObject>(requestUrl, env, project, null, null, jsonSerializedContent, acceptableMediaType, evrelorConverters, CancellationToken.None, pathValues);
        }

        /// <summary>
        /// Common path for JSON POSTs. It fails fast with the not-connected exception, builds the
        /// URI and request before a session exists, then gets a client with a session, sends
        /// through the retry wrapper and deserializes with the given converters. The request and
        /// response are disposed when the method returns.
        /// </summary>
        private async Task<DTOObject> PostAsyncBase<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection additionalHeaders, NameValueCollection queryStringParameters, string jsonSerializedContent, MediaTypeWithQualityHeaderValue acceptableMediaType, JsonConverter[] jsonConverters, CancellationToken cancelToken, params object[] pathValues)
        {
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            // env.DossierServerURL is the base address. The URL template, query string and path
            // values are combined by ToURI.
            Uri requestUri = env.DossierServerURL.ToURI(requestUrl, queryStringParameters, pathValues);
            StringContent content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");

            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Post, content, acceptableMediaType, additionalHeaders))
            {
                WorkstationHttpClient clientToUse = await GetClientWithSession(env);
                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, cancelToken).AddExceptionDetails(env, project))
                {
                    return await response.GetInstance<DTOObject>(env, project, jsonConverters);
                }
            }
        }

        /// <summary>
        /// This sends without the retry wrapper, so it is used for login and token calls where a
        /// retry would recurse into session creation. A transport failure disconnects the
        /// environment only when disconnectOnError is set.
        /// </summary>
        private async Task<HttpResponseHeaders> PostAsync(string requestUrl, EnvironmentDTO env, HttpContent serializedContent, bool disconnectOnError, WorkstationHttpClient clientToUse = null)
        {
            // Only the URL template is used. This path takes no query string or path values.
            Uri requestUri = env.DossierServerURL.ToURI(requestUrl, null);

            if (clientToUse == null)
                clientToUse = GetClient(env);

            HttpResponseMessage responseMessage = null;
            using (HttpRequestMessage request = GetHttpRequestMessage(null, requestUri, HttpMethod.Post, serializedContent, null, null))
            {
                try
                {
                    // Only HttpRequestException leads to a disconnect here. Other exceptions, such
                    // as cancellation, propagate without changing the connection status.
                    responseMessage = await clientToUse.SendAsync(request);
                }
                catch (HttpRequestException)
                {
                    if (disconnectOnError)
                        await _envService.DisconnectFromEnvironment(env);
                    throw;
                }
            }

            string contentResponse = string.Empty;

            if (responseMessage.Content != null)
                contentResponse = await responseMessage.Content.ReadAsStringAsync();

            // On success the caller needs only the headers, where ParseTokens and GetIdentityToken
            // find their tokens. The body was read above only for error reporting.
            if (responseMessage.IsSuccessStatusCode)
                return responseMessage.Headers;

            // For a non-success response, ThrowErrorException throws in both of its branches, so
            // the null return after it is never reached.
            await ThrowErrorException(responseMessage, contentResponse, env, disconnectOnError);

            return null;
        }

        /// <summary>
        /// string, EVRELORObjectDTO and value types get default(T), which is null for reference
        /// types and zero for value types. Every other T needs a public parameterless constructor.
        /// </summary>
        private T GetDefaultObject<T>()
        {
            //Special cases needed because you cannot create an instance of certaintypes
            if (typeof(T) == typeof(string) || typeof(T) == typeof(EVRELORObjectDTO) || typeof(T).IsValueType)

                return default(T);
            else
                return (T)Activator.CreateInstance(typeof(T));
        }

        /// <summary>
        /// Forwards string.Empty as the single path segment and lets ToURI apply it.
        /// </summary>
        public Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken)
        {
            return GetAsync<DTOObject>(env, url, queryStringParameters, cancelToken, string.Empty);
        }

        /// <summary>
        /// URI building is done synchronously, before GetAsyncBase checks the connection, so a bad
        /// URL throws even for a disconnected environment.
        /// </summary>
        public Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, string url, NameValueCollection queryStringParameters = null, CancellationToken cancelToken = default(CancellationToken), params object[] urlSegments)
        {
            Uri requestUri = env.DossierServerURL.ToURI(url, queryStringParameters, urlSegments);
            return GetAsyncBase<DTOObject>(env, null, requestUri, cancelToken);
        }

        public Task<DTOObject> GetAsync<DTOObject>(EnvironmentDTO env, ProjectDTO project, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken = default(CancellationToken), params object[] pathValues)
        {
            EnsureEnvAndProjectAreValid(env, project);
            Uri requestUri = env.DossierServerURL.ToURI(url, queryStringParameters, pathValues);
            return GetAsyncBase<DTOObject>(env, project, requestUri, cancelToken);
        }

        /// <summary>
        /// Unlike the other verbs, a GET on a Disconnected or MaintenanceMode environment does not
        /// throw. It returns GetDefaultObject's value, for example null for a string or a new empty
        /// instance of a DTO class. Cancellation is checked before the session step, so a token
        /// cancelled early never triggers a login.
        /// </summary>
        private async Task<DTOObject> GetAsyncBase<DTOObject>(EnvironmentDTO env, ProjectDTO project, Uri requestUri, CancellationToken cancelToken)
        {
            if (!ValidateConnectionStatus(env))
                return GetDefaultObject<DTOObject>();

            cancelToken.ThrowIfCancellationRequested();

            WorkstationHttpClient clientToUse = await GetClientWithSession(env);
            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Get))

            using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, cancelToken).AddExceptionDetails(env, project))
            {
                JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
                return await response.GetInstance<DTOObject>(env, project, evrelorConverters);
            }
        }

        /// <summary>
        /// Only Disconnected and MaintenanceMode block requests. Every other status, including
        /// NotApplicable, is allowed through.
        /// </summary>
        private static bool ValidateConnectionStatus(EnvironmentDTO env)
        {
            switch (env.Status)
            {
                case ConnectionStatus.Disconnected:
                case ConnectionStatus.MaintenanceMode:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// ToURI is called here with the query pairs first, which selects the overload that takes a
        /// key/value sequence rather than a NameValueCollection.
        /// </summary>
        public Task<DTOObject> GetAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, IEnumerable<KeyValuePair<string, string>> queryStringParameters, CancellationToken cancelToken, params object[] pathValues)
        {
            //Added a smart GetAsync to ensure this method enforces the requestion of including the Project.
            EnsureEnvAndProjectAreValid(env, project);

            Uri requestUri = env.DossierServerURL.ToURI(queryStringParameters, url, pathValues);

            var response = GetAsyncBase<DTOObject>(env, project, requestUri, cancelToken);

            return response;
        }

        /// <summary>
        /// Unauthenticated probe of a server's supported login modes, sent on the shared client. A
        /// 401 returns Basic as the only mode, unless the body is a JSON RestError with a code,
        /// which means the URL reached a REST server at the wrong path and becomes an
        /// INVALID_URL_PATH error. A successful HTML page returns Trusted. A successful JSON body
        /// is deserialized. Any other response is thrown with no environment, so nothing is
        /// disconnected.
        /// </summary>
        private async Task<AuthenticationInfoDTO> GetAuthenticationInfo(string dossierServerURL, string url, NameValueCollection queryStringParameters, CancellationToken cancelToken, params object[] pathValues)
        {
            Uri requestUri = dossierServerURL.ToURI(url, queryStringParameters, pathValues);
            using (HttpResponseMessage response = await GetDefaultSharedClient().GetAsync(requestUri, cancelToken))
            {
                string contentResponse = string.Empty;
                if (response.Content != null)
                    contentResponse = await response.Content.ReadAsStringAsync();

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    if (!string.IsNullOrEmpty(contentResponse))
                    {
                        string isWorkstationNormalError = null;
                        try
                        {
                            // A body that is not JSON throws JsonException, which is swallowed. A
                            // body that parses but has no code leaves the value null. Both lead to
                            // the Basic fallback.
                            isWorkstationNormalError = JsonConvert.DeserializeObject<RestError>(contentResponse)?.Code;
                        }
                        catch (JsonException)
                        {
                            // Not a JSON body: it falls back to Basic below.
                        }

                        if (!string.IsNullOrEmpty(isWorkstationNormalError))
                        {
                            throw new WorkstationWebException
                                      (
                                         new RestError()
                                         {
                                             IServerCode = RestIServerErrorCode.INVALID_URL_PATH,
                                             Message = _localizedConstantsService.CONNECTION_INVALID_REST_SERVER
                                         }
                                      );
                        }
                    }

                    // Return Basic when HTTP 401. Being an old REST server 9.x or some other proxy that is not allowing to pass.
                    return new AuthenticationInfoDTO { AvailableAuthenticationModes = new List<AuthenticationMode> { AuthenticationMode.Basic } };
                }
                else if (response.IsSuccessStatusCode)
                {
                    // An HTML page where JSON was expected is taken as a sign of a browser-based
                    // login in front of the server, so the only mode offered is Trusted.
                    if (response.IsHTMLMediaType())
                    {
                        return new AuthenticationInfoDTO
                        {
                            AvailableAuthenticationModes = new List<AuthenticationMode> { AuthenticationMode.Trusted }
                        };
                    }
                    return JsonConvert.DeserializeObject<AuthenticationInfoDTO>(contentResponse);
                }
                await ThrowErrorException(response, contentResponse, null);

                return null;
            }
        }

        public Task<ConnectionTestResult> TestEnvironmentSettings(EnvironmentDTO env)
        {
            return TestEnvironmentSettings(env, null);
        }
        /// <summary>
        /// Logs in once without disconnecting on failure, optionally changing the password, and
        /// reports the outcome as a result instead of throwing. Null tokens are reported as a user
        /// cancel. Web errors are mapped through CreateFromException, and transport errors become
        /// RestServerNotAvailable. Any other exception type propagates.
        /// </summary>
        public async Task<ConnectionTestResult> TestEnvironmentSettings(EnvironmentDTO env, string newEncryptedPassword)
        {
            try
            {
                // The successful session is kept. CreateSession stores the tokens through
                // SetSessionTokens, so later requests for this environment reuse them.
                RestSecurityTokens tokens = await CreateSession(env, false, newEncryptedPassword);
                if (tokens == null)
                    return new ConnectionTestResult(ConnectionTestResultValue.UserCanceledRequest, "The request was canceled by the user");

                return new ConnectionTestResult(tokens);
            }
            catch (WorkstationWebException ex)
            {
                _logger.Info((str) => str("Test environment settings failed for {0}", env.IServerName), ex);
                return ConnectionTestResult.CreateFromException(ex);
            }
            catch (HttpRequestException ex)
            {
                _logger.Info((str) => str("Test environment settings failed for {0} iserver {1}", env.DossierServerURL, env.IServerName), ex);

                return new ConnectionTestResult(ConnectionTestResultValue.RestServerNotAvailable, ex.Message);
            }
        }

        /// <summary>
        /// Filters out modes the application does not define. Example: if the server lists a
        /// numeric mode that has no AuthenticationMode member, that mode is dropped and the defined
        /// ones keep their order.
        /// </summary>
        public async Task<AuthenticationInfoDTO> GetAuthenticationInformation(string dossierServerURL, CancellationToken cancelToken = default(CancellationToken))
        {
            string url = AdminRestServicesURI.GetAuthInfo;

            AuthenticationInfoDTO response = await GetAuthenticationInfo(dossierServerURL, url, null, cancelToken);

            //We can ignore values that are not recognized by the application from the iServer.
            response.AvailableAuthenticationModes =
                response.AvailableAuthenticationModes.Where(s => Enum.IsDefined(typeof(AuthenticationMode), s)).ToList();

            return response;
        }

        /// <summary>
        /// Unauthenticated status query on the shared client. A success is deserialized. Any
        /// failure goes through ThrowErrorException with no environment, so it throws without
        /// disconnecting anything.
        /// </summary>
        public async Task<ApiStatusDTO> GetServerApiStatus(string dossierServerURL, CancellationToken cancelToken = default(CancellationToken))
        {
            string url = AdminRestServicesURI.GetApiStatus;
            Uri requestUri = dossierServerURL.ToURI(url, null);
            using (HttpResponseMessage response = await GetDefaultSharedClient().GetAsync(requestUri, cancelToken))
            {
                string contentResponse = string.Empty;
                if (response.Content != null)
                    contentResponse = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<ApiStatusDTO>(contentResponse);
                }

                await ThrowErrorException(response, contentResponse, null);

                return null;
            }
        }

        /// <summary>
        /// Posts string fields as multipart form data. Fields with a null value are skipped. The
        /// form is filled after it has been attached to the request, which works because the
        /// request holds the same content object.
        /// </summary>
        public async Task<DTOObject> PostMultipartFormAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, Dictionary<string, string> formParameters, params object[] pathValues)
        {
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            EnsureEnvAndProjectAreValid(env, project);
            Uri requestUri = env.DossierServerURL.ToURI(requestUrl, queryStringParameters, pathValues);

            WorkstationHttpClient clientToUse = await GetClientWithSession(env);
            using (MultipartFormDataContent formContent = new MultipartFormDataContent())
            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Post, formContent))
            {
                // The null-conditional operator makes a null formParameters send an empty
                // multipart body rather than throwing.
                formParameters?
                    .Where(p => p.Value != null)
                    .ForEach(p => formContent.Add(new StringContent(p.Value), p.Key));

                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, CancellationToken.None).AddExceptionDetails(env, project))
                {
                    return await response.GetInstance<DTOObject>(env, project);
                }
            }
        }

        /// <summary>
        /// Method included specifically to facilitate adding byte content to form.
        /// </summary>
        public async Task<DTOObject> PostMultipartFormAsync<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, Dictionary<string, string> formParameters, Dictionary<string, byte[]> byteContents, params object[] pathValues)
        {
            // Like the string-only overload, but it also adds binary parts and attaches the
            // finished form to the request at the end, rather than passing it when the request is
            // created. Unlike that overload, this one does not filter out null string values.
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            EnsureEnvAndProjectAreValid(env, project);
            Uri requestUri = env.DossierServerURL.ToURI(requestUrl, queryStringParameters, pathValues);

            WorkstationHttpClient clientToUse = await GetClientWithSession(env);
            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Post, null))
            using (MultipartFormDataContent formContent = new MultipartFormDataContent())
            {
                formParameters?
                    .ForEach(p => formContent.Add(new StringContent(p.Value), p.Key));

                byteContents?
                    .ForEach(p =>
                    {
                        var byteArrayContent = new ByteArrayContent(p.Value);
                        // Each binary part is sent with an octet-stream content type and a
                        // form-data disposition naming the field and a fixed file name "blob".
                        byteArrayContent.Headers.Add("Content-Type", "application/octet-stream");//This line makes the iServer ok with the format
                        byteArrayContent.Headers.Add("Content-Disposition", $"form-data; name=\"{p.Key}\"; filename=\"blob\" ");//This line makes the mime fit (with multipart form data)
                        formContent.Add(byteArrayContent);
                    });

                request.Content = formContent;
                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, CancellationToken.None).AddExceptionDetails(env, project))
                {
                    return await response.GetInstance<DTOObject>(env, project);
                }
            }
        }

        /// <summary>
        /// Environment-only PATCH with no project header and an empty query collection.
        /// </summary>
        public async Task<DTOObject> PatchAsync<DTOObject>(string requestUrl, EnvironmentDTO env, string jsonSerializedContent, params object[] pathValues)
        {
            return await PatchAsyncBase<DTOObject>(requestUrl, env, null, jsonSerializedContent, new NameValueCollection(), pathValues);
        }

        /// <summary>
        /// Same flow as PostAsyncBase, but the body is labelled application/json-patch+json and the
        /// method is built from the string "PATCH". No caller token is accepted, so cancellation is
        /// never requested.
        /// </summary>
        private async Task<DTOObject> PatchAsyncBase<DTOObject>(string requestUrl, EnvironmentDTO env, ProjectDTO project, string jsonSerializedContent, NameValueCollection queryStringParameters, params object[] pathValues)
        {
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            Uri requestUri = env.DossierServerURL.ToURI(requestUrl, queryStringParameters, pathValues);
            StringContent content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json-patch+json");

            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, new HttpMethod("PATCH"), content))
            {
                WorkstationHttpClient clientToUse = await GetClientWithSession(env);
                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, CancellationToken.None).AddExceptionDetails(env, project))
                {
                    JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter, _userOrGroupConverter };
                    return await response.GetInstance<DTOObject>(env, project, evrelorConverters);
                }
            }
        }

        /// <summary>
        /// Project-scoped PUT. It validates the environment and project before the request is
        /// built.
        /// </summary>
        public async Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues)
        {
            EnsureEnvAndProjectAreValid(env, project);

            return await PutAsyncBase<DTOObject>(url, env, project, queryStringParameters, jsonSerializedContent, CancellationToken.None, pathValues);
        }

        public async Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, string jsonSerializedContent, params object[] urlSegments)
        {
            return await PutAsyncBase<DTOObject>(url, env, null, new NameValueCollection(), jsonSerializedContent, CancellationToken.None, urlSegments);
        }

        public async Task<DTOObject> PutAsync<DTOObject>(string url, EnvironmentDTO env, string jsonSerializedContent, CancellationToken cancelToken, params object[] urlSegments)
        {
            return await PutAsyncBase<DTOObject>(url, env, null, new NameValueCollection(), jsonSerializedContent, cancelToken, urlSegments);
        }

        /// <summary>
        /// Same flow as PostAsyncBase with HttpMethod.Put. Only the object converter is passed, not
        /// the user-or-group converter, so responses containing user or group values deserialize
        /// without it.
        /// </summary>
        private async Task<DTOObject> PutAsyncBase<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, CancellationToken cancelToken, params object[] pathValues)
        {
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            Uri requestUri = env.DossierServerURL.ToURI(url, queryStringParameters, pathValues);
            StringContent content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");

            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Put, content))
            {
                WorkstationHttpClient clientToUse = await GetClientWithSession(env);

                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, cancelToken).AddExceptionDetails(env, project))
                {
                    // The converter list here differs from the GET and POST paths. Adding a
                    // converter for PUT responses means changing this array.
                    JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter };
                    return await response.GetInstance<DTOObject>(env, project, evrelorConverters);
                }
            }
        }

        /// <summary>
        /// Central place where the project header is added. When additionalHeaders is passed in,
        /// the project id is appended to that same collection rather than to a copy.
        /// NameValueCollection.Add appends, so passing one collection twice would give the header
        /// two values.
        /// </summary>
        private HttpRequestMessage GetHttpRequestMessage(ProjectDTO project, Uri requestUri, HttpMethod method, HttpContent content = null, MediaTypeWithQualityHeaderValue acceptableMediaType = null, NameValueCollection additionalHeaders = null)
        {
            if (!string.IsNullOrEmpty(project?.Id))
            {
                if (additionalHeaders == null)
                    additionalHeaders = new NameValueCollection();

                additionalHeaders.Add(PROJECT_SESSION_HEADER_NAME, project.Id);
            }

            return requestUri.GetHttpRequestMessage(method, content, additionalHeaders, acceptableMediaType);

        }

        /// <summary>
        /// Project-scoped DELETE. The body is an empty JSON string.
        /// </summary>
        public async Task<DTOObject> DeleteAsync<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, params object[] pathValues)
        {
            EnsureEnvAndProjectAreValid(env, project);

            return await DeleteAsyncBase<DTOObject>(url, env, project, queryStringParameters, string.Empty, pathValues);
        }

        public async Task<DTOObject> DeleteAsync<DTOObject>(string url, EnvironmentDTO env, NameValueCollection queryStringParameters, params object[] pathValues)
        {
            return await DeleteAsyncBase<DTOObject>(url, env, null, queryStringParameters, string.Empty, pathValues);
        }

        /// <summary>
        /// DELETE variant that sends a JSON body, with no path values.
        /// </summary>
        public async Task<DTOObject> DeleteAsync<DTOObject>(EnvironmentDTO env, ProjectDTO project, string url, string jsonSerializedContent, NameValueCollection queryStringParameters)
        {
            EnsureEnvAndProjectAreValid(env, project);

            return await DeleteAsyncBase<DTOObject>(url, env, project, queryStringParameters, jsonSerializedContent);
        }

        /// <summary>
        /// DELETE goes through the same flow as PUT, including a JSON content body even when that
        /// body is empty, and uses only the object converter for the response.
        /// </summary>
        private async Task<DTOObject> DeleteAsyncBase<DTOObject>(string url, EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, string jsonSerializedContent, params object[] pathValues)
        {
            if (!ValidateConnectionStatus(env))
                throw GetNotConnectedException(env);

            Uri requestUri = env.DossierServerURL.ToURI(url, queryStringParameters, pathValues);
            StringContent content = new StringContent(jsonSerializedContent, Encoding.UTF8, "application/json");

            using (HttpRequestMessage request = GetHttpRequestMessage(project, requestUri, HttpMethod.Delete, content))
            {
                WorkstationHttpClient clientToUse = await GetClientWithSession(env);

                using (HttpResponseMessage response = await clientToUse.SendWithRetryAsync(request, CancellationToken.None).AddExceptionDetails(env, project))
                {
                    JsonConverter[] evrelorConverters = new JsonConverter[] { _evrelorObjectConverter };
                    return await response.GetInstance<DTOObject>(env, project, evrelorConverters);
                }
            }
        }

        // Gets tentative data from response, validates result, parse it and handle exceptions if any.
        public T ProcessJTokenResponse<T>(JToken response, string propertyName)
        {
            // Both null inputs and a blank property name are rejected with the localized
            // invalid-value message before any lookup.
            if (response == null)
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, nameof(response));
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, nameof(propertyName));
            // SelectToken takes a path. Example: with response {"a":{"b":5}} and propertyName
            // "a.b", it selects 5, and T = int gives 5. A path that matches nothing throws the
            // localized invalid-id error instead of returning a default.
            JToken jToken = response.SelectToken(propertyName);
            if (jToken == null)
            {
                throw new WorkstationWebException("selection", _localizedConstantsService.INVALID_ID_PROVIDED);
            }

            // The selected token is written back to JSON text and parsed again as T, without the
            // custom converters used for HTTP responses.
            return JsonConvert.DeserializeObject<T>(jToken.ToString());
        }

        /// <summary>
        /// Needs an existing session, so it makes sure one exists first. It then posts an empty
        /// JSON body to the identity-token endpoint through the non-retrying path, with
        /// disconnectOnError false. The token is the first value of the identity header, or an
        /// empty string when the response does not carry that header.
        /// </summary>
        public async Task<string> GetIdentityToken(EnvironmentDTO env)
        {
            if (env == null || env.Id == 0)
                throw new ArgumentException("The Environment is required to get the Identity Token", "env");

            var clientToUse = await GetClientWithSession(env);
            var emptyContent = new StringContent(string.Empty, Encoding.UTF8, "application/json");

            // A failed response still throws, through ThrowErrorException inside PostAsync, even
            // though it does not disconnect the environment.
            HttpResponseHeaders headers = await PostAsync(AdminRestServicesURI.CreateIdentityToken, env, emptyContent, false, clientToUse);

            IEnumerable<string> sessionHeaderValues = new List<string>();
            string newIdentityToken = string.Empty;
            if (headers.TryGetValues(IDENTITY_HEADER_NAME, out sessionHeaderValues))
            {
                newIdentityToken = sessionHeaderValues.FirstOrDefault();
            }

            return newIdentityToken;
        }
        #endregion
    }
}
