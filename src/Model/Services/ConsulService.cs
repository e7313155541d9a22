/*
 * Sends GET and POST requests to the environment's DossierServerURL through one
 * WorkstationHttpClient per project Id, and reads each response into the requested DTO. GetClient
 * creates a project's client on first use, with a JSON Accept header and a Basic authorization
 * header built from the project's user name and decrypted password. That header is fixed for the
 * life of the client, so changed credentials take effect only after CloseSession removes the
 * cached client. TestConnection probes the admin path and closes the session when the probe fails.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Extensions;

namespace Workstation.Model.Services
{
    /// <summary>
    /// Calls the server's admin registration paths with the Consul user and password of the
    /// project (Basic authorization), which works while the environment is in maintenance mode.
    /// The session of a project is its client, kept until CloseSession.
    /// </summary>
    public class ConsulService : IConsulService
    {
        private static ILog _logger = LogManager.GetLogger(typeof(ConsulService).FullName);
        private readonly IClientFactory _clientFactory;
        private readonly Dictionary<string, WorkstationHttpClient> _cachedClients = new Dictionary<string, WorkstationHttpClient>();

        public ConsulService(IClientFactory clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public Task<DTOObject> GetAsync<DTOObject>(string url, EnvironmentDTO env, ConsulProjectDTO project,
            NameValueCollection queryStringParameters, CancellationToken cancelToken, params object[] pathValues)
        {
            // The request address is built from the server URL, the path, any query parameters and
            // the values for the path placeholders.
            Uri requestUri = env.DossierServerURL.ToURI(url, queryStringParameters, pathValues);
            return SendAsync<DTOObject>(env, project, requestUri.GetHttpRequestMessage(HttpMethod.Get), cancelToken);
        }

        public Task<DTOObject> PostAsync<DTOObject>(string url, EnvironmentDTO env, ConsulProjectDTO project,
            string serializedJson, CancellationToken cancelToken, params object[] pathValues)
        {
            Uri requestUri = env.DossierServerURL.ToURI(url, null, pathValues);
            // The body is sent as UTF-8 text with the application/json content type.
            StringContent content = new StringContent(serializedJson, Encoding.UTF8, "application/json");
            return SendAsync<DTOObject>(env, project, requestUri.GetHttpRequestMessage(HttpMethod.Post, content), cancelToken);
        }

        private async Task<DTOObject> SendAsync<DTOObject>(EnvironmentDTO env, ConsulProjectDTO project, HttpRequestMessage request, CancellationToken cancelToken)
        {
            // Both using blocks dispose the request and the response once the DTO has been read,
            // including when reading throws.
            using (request)
            using (HttpResponseMessage response = await GetClient(project).SendWithRetryAsync(request, cancelToken).AddExceptionDetails(env, project))
            {
                return await response.GetInstance<DTOObject>(env, project);
            }
        }

        private WorkstationHttpClient GetClient(ConsulProjectDTO project)
        {
            // The lock keeps two concurrent first calls for one project from each creating a
            // client. Without it, the second Dictionary.Add would throw on the duplicate key.
            lock (_cachedClients)
            {
                WorkstationHttpClient client;
                if (!_cachedClients.TryGetValue(project.Id, out client))
                {
                    // The Revalidate policy makes any cached response be checked with the server
                    // before it is used.
                    client = _clientFactory.CreateClient(new WebRequestHandler
                    {
                        CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Revalidate)
                    });
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    // Basic credentials are "user:password" as ASCII, then Base64. For example,
                    // user "a" and password "b" give "a:b", which encodes to "YTpi". Characters
                    // outside ASCII become '?'.
                    byte[] userNameBytes = Encoding.ASCII.GetBytes($"{project.UserName}:{project.EncryptedPassword.DecryptToUnsecureString()}");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(userNameBytes));
                    // The cache key is project.Id, so any two project objects with the same Id
                    // share one client and its credentials.
                    _cachedClients.Add(project.Id, client);
                }
                return client;
            }
        }

        public void CloseSession(ConsulProjectDTO project)
        {
            WorkstationHttpClient client = null;
            lock (_cachedClients)
            {
                // A null project, a null Id or an Id with no cached client changes nothing and
                // leaves client null.
                if (project?.Id != null && _cachedClients.TryGetValue(project.Id, out client))
                    _cachedClients.Remove(project.Id);
            }

            // Pending requests are cancelled and the client is disposed outside the lock, so other
            // projects' lookups are not held up while this happens.
            client?.CancelPendingRequests();
            client?.Dispose();
        }

        /// <summary>
        /// Asks for a node that does not exist: "not found" means the server took the credentials.
        /// A failed test closes the session, so the next credentials get a new one.
        /// </summary>
        public async Task<ConnectionTestResult> TestConnection(EnvironmentDTO env, ConsulProjectDTO project,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                await GetAsync<RegisteredNodeDTO>(AdminRestServicesURI.TestAdminConnection, env, project, null, cancellationToken);
                return new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed);
            }
            catch (WorkstationWebException ex) when (ex.RestCode == RestErrorConstants.ERR_RESOURCE_NOT_FOUND)
            {
                // The not-found answer means the request got past authentication, so it counts as
                // a pass just like a real node would.
                return new ConnectionTestResult(ConnectionTestResultValue.AllTestPassed);
            }
            catch (WorkstationWebException ex)
            {
                _logger.Info((str) => str("Test of the Consul connection failed for {0}", env.DossierServerURL), ex);
                // Only failed tests close the session. A passed test keeps the client for the
                // calls that follow.
                CloseSession(project);
                return ConnectionTestResult.CreateFromException(ex);
            }
            catch (HttpRequestException ex)
            {
                _logger.Info((str) => str("Test of the Consul connection failed for {0}", env.DossierServerURL), ex);
                CloseSession(project);
                // No HTTP answer at all is reported as RestServerNotAvailable with the exception's
                // message. Other exceptions, such as cancellation, are not caught and reach the
                // caller.
                return new ConnectionTestResult(ConnectionTestResultValue.RestServerNotAvailable, ex.Message);
            }
        }
    }
}
