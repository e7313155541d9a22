/*
 * Caches SSH credentials for each ConsulTopologyNode: check, fetch, add and remove. Only fetching
 * is asynchronous, and it accepts an optional previous login name that defaults to null.
 */
using System.Threading.Tasks;
using Workstation.Model.Domain.Consul;
using Workstation.Model.DTO.Consul;

namespace Workstation.Model.Services
{
    public interface IConsulSSHManageService
    {
        bool IsSSHTokenCached(ConsulTopologyNode topologyNode);
        Task<ConsulSSHDTO> GetSSHToken(ConsulTopologyNode topologyNode, string previousLoginName = null);
        void RemoveSSHToken(ConsulTopologyNode topologyNode);
        void AddSSHToken(ConsulTopologyNode topologyNode, ConsulSSHDTO sshDTO);
    }
}
