/*
 * Sends topology reads and service start/stop actions for a Consul project to one of two services,
 * chosen by the environment's connection status. In maintenance mode the call goes to the Consul
 * service, which uses the admin paths and a per-project client with Basic credentials. In any
 * other mode it goes to the REST service, which uses the plain paths and the environment's
 * session. GetAsync makes this choice for the reads, and ControlTopologyService makes it for the
 * posts. The connection test and the disconnect always go through the Consul service, whatever the
 * status.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain.Consul;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Services.Consul;
using Workstation.Model.Services.Rest;
using Workstation.Utils.Secure;

namespace Workstation.Model.Services
{
    /// <summary>
    /// Topology calls on the registration paths. In maintenance mode they go to the admin paths
    /// through the Consul session; otherwise to the plain paths through the environment's session.
    /// </summary>
    public class ConsulActionsService : IConsulActionsService
    {
        private readonly IConsulService _consulService;
        private readonly IRestService _restService;
        /// <summary>
        /// Both URI objects expose the same path members. Each call passes the matching pair, such
        /// as GetRegisteredNodes from both, and the mode decides which one is sent.
        /// </summary>
        private readonly IRegistrationURI _consulURI = new RegistrationConsulURI();
        private readonly IRegistrationURI _restURI = new RegistrationRestURI();

        public ConsulActionsService(IConsulService consulService, IRestService restService)
        {
            _consulService = consulService;
            _restService = restService;
        }

        /// <summary>
        /// The status is read again on every call, so if the environment enters or leaves
        /// maintenance mode between calls, the route switches without this service being rebuilt.
        /// </summary>
        private static bool IsMaintenanceMode(EnvironmentDTO env) => env.Status == ConnectionStatus.MaintenanceMode;

        /// <summary>
        /// pathValues fill the placeholders of whichever path is chosen. project matters only on
        /// the Consul route, where it selects the cached client and its credentials. Neither route
        /// gets query string parameters.
        /// </summary>
        private Task<T> GetAsync<T>(EnvironmentDTO env, ConsulProjectDTO project, string consulUrl, string restUrl, CancellationToken cancellationToken, params object[] pathValues)
        {
            return IsMaintenanceMode(env)
                ? _consulService.GetAsync<T>(consulUrl, env, project, null, cancellationToken, pathValues)
                : _restService.GetAsync<T>(env, restUrl, null, cancellationToken, pathValues);
        }

        #region Topology Nodes

        public async Task<List<TopologyNodeDTO>> GetTopologyNodes(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken))
        {
            var nodes = await GetAsync<List<RegisteredNodeDTO>>(env, project, _consulURI.GetRegisteredNodes, _restURI.GetRegisteredNodes, cancellationToken);
            // A null response gives null, not an empty list. Otherwise each registration is
            // unwrapped to its Node, so three registrations give three nodes in the same order.
            return nodes?.Select(n => n.Node).ToList();
        }

        public async Task<TopologyNodeDTO> GetTopologyNode(EnvironmentDTO env, ConsulProjectDTO project, string nodeName, CancellationToken cancellationToken = default(CancellationToken))
        {
            // nodeName is the only path value, and it fills the node placeholder of either path.
            var node = await GetAsync<RegisteredNodeDTO>(env, project, _consulURI.GetRegisteredNode, _restURI.GetRegisteredNode, cancellationToken, nodeName);
            return node?.Node;
        }

        public Task<List<RegisteredServiceTypeDTO>> GetTopologyServices(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The task of the chosen service is returned without await, so its result and
            // exceptions reach the caller unchanged.
            return GetAsync<List<RegisteredServiceTypeDTO>>(env, project, _consulURI.GetRegisteredServices, _restURI.GetRegisteredServices, cancellationToken);
        }

        public Task<RegisteredServiceTypeDTO> GetTopologyService(EnvironmentDTO env, ConsulProjectDTO project, string serviceName, CancellationToken cancellationToken = default(CancellationToken))
        {
            return GetAsync<RegisteredServiceTypeDTO>(env, project, _consulURI.GetRegisteredService, _restURI.GetRegisteredService, cancellationToken, serviceName);
        }

        #endregion

        #region Actions

        public Task<RestStatusResponse> StartTopologyService(EnvironmentDTO env, ConsulProjectDTO project, ConsulTopologyService consulTopologyService, ConsulSSHDTO sshToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            // "start" and "stop" are the action words written into the JSON body. Both actions
            // post to the same ControlRegisteredService path.
            return ControlTopologyService(env, project, consulTopologyService, sshToken, "start", cancellationToken);
        }

        public Task<RestStatusResponse> StopTopologyService(EnvironmentDTO env, ConsulProjectDTO project, ConsulTopologyService consulTopologyService, ConsulSSHDTO sshToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            return ControlTopologyService(env, project, consulTopologyService, sshToken, "stop", cancellationToken);
        }

        /// <summary>
        /// The server runs the action on the service's node over SSH, with the given login.
        /// </summary>
        private Task<RestStatusResponse> ControlTopologyService(EnvironmentDTO env, ConsulProjectDTO project, ConsulTopologyService service, ConsulSSHDTO sshToken, string action, CancellationToken cancellationToken)
        {
            // name is the service type's name and id is the service instance's own Name. address
            // is taken from the parent node; when the parent is not a ConsulTopologyNode, it is
            // null and is written as null. The SSH password is turned into a plain string so it
            // can go into the body.
            var serializedJson = JsonConvert.SerializeObject(new
            {
                name = service.TopologyServiceDTO.ServiceType.Name,
                id = service.Name,
                action,
                address = (service.ParentDataObject as ConsulTopologyNode)?.Address,
                login = sshToken.LoginName,
                password = sshToken.Password.SecureStringToString()
            });

            // This is the same maintenance-mode check as GetAsync, applied to a POST. The prepared
            // JSON text is the request body on either route.
            return IsMaintenanceMode(env)
                ? _consulService.PostAsync<RestStatusResponse>(_consulURI.ControlRegisteredService, env, project, serializedJson, cancellationToken)
                : _restService.PostAsync<RestStatusResponse>(_restURI.ControlRegisteredService, env, serializedJson);
        }

        #endregion

        #region Test Connection

        public Task<ConnectionTestResult> TestConsulConnection(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            // This goes to the Consul service in every mode. A failed test there also drops the
            // project's cached client.
            return _consulService.TestConnection(env, project, cancelToken);
        }

        public void DisconnectConsulConnection(ConsulProjectDTO project)
        {
            // Drops the project's cached client, so the next call builds a new one from the
            // project's current user name and password.
            _consulService.CloseSession(project);
        }

        public Task<ServicesMetadataDTO> GetTopologyServicesMetadata(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Metadata of the registered services is read through the same mode-dependent route as
            // the other reads.
            return GetAsync<ServicesMetadataDTO>(env, project, _consulURI.GetRegisteredServicesMetadata, _restURI.GetRegisteredServicesMetadata, cancellationToken);
        }

        #endregion
    }
}
