/*
 * Declares the Consul operations for one environment and ConsulProjectDTO: listing and fetching
 * topology nodes and services, starting and stopping a service, testing the connection, and
 * reading service metadata. Starting and stopping both need a ConsulSSHDTO token in addition to
 * the service. Disconnecting is the only synchronous member and takes just the project.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain.Consul;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services
{
    public interface IConsulActionsService
    {
        #region Topology Nodes

        Task<List<TopologyNodeDTO>> GetTopologyNodes(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Fetches a single node by its name string.
        /// </summary>
        Task<TopologyNodeDTO> GetTopologyNode(EnvironmentDTO env, ConsulProjectDTO project, string nodeName, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<RegisteredServiceTypeDTO>> GetTopologyServices(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken));
        Task<RegisteredServiceTypeDTO> GetTopologyService(EnvironmentDTO env, ConsulProjectDTO project, string serviceName,  CancellationToken cancellationToken = default(CancellationToken));

        #endregion

        #region Actions

        /// <summary>
        /// Start and Stop have identical signatures. Both require a ConsulSSHDTO and return a
        /// RestStatusResponse.
        /// </summary>
        Task<RestStatusResponse> StartTopologyService(EnvironmentDTO env, ConsulProjectDTO project,  ConsulTopologyService consulTopologyService, ConsulSSHDTO sshToken, CancellationToken cancellationToken = default(CancellationToken));
        Task<RestStatusResponse> StopTopologyService(EnvironmentDTO env, ConsulProjectDTO project, ConsulTopologyService consulTopologyService, ConsulSSHDTO sshToken, CancellationToken cancellationToken = default(CancellationToken));
        #endregion

        #region Test Connection

        /// <summary>
        /// Returns a ConnectionTestResult rather than throwing or returning a bool.
        /// </summary>
        Task<ConnectionTestResult> TestConsulConnection(EnvironmentDTO env, ConsulProjectDTO project, 
            CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Synchronous, and takes only the project, with no environment.
        /// </summary>
        void DisconnectConsulConnection(ConsulProjectDTO project);

        Task<ServicesMetadataDTO> GetTopologyServicesMetadata(EnvironmentDTO env, ConsulProjectDTO project, CancellationToken cancellationToken = default(CancellationToken));
        #endregion
    }
}
