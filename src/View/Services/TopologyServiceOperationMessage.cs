/*
 * Pairs a topology service operation with the ConsulTopologyService it applies to; both are given
 * once to the constructor and cannot be changed afterwards, since the setters are private.
 */
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class TopologyServiceOperationMessage
    {
        public TopologyServiceOperationMessage(TopologyServiceOperation operation, ConsulTopologyService topologyService)
        {
            this.Operation = operation;
            this.TopologyService = topologyService;
        }
        public TopologyServiceOperation Operation { get; private set; }
        public ConsulTopologyService TopologyService { get; private set; }
    }
}
