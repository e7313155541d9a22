/*
 * Login message for SSH access to a Consul topology node; it builds on the generic login message,
 * so it inherits the text properties and the empty-password default.
 */
using System;
using Workstation.Model.Domain.Consul;
using Workstation.Model.DTO.Consul;

namespace Workstation.View.Services
{
    public class CreateTopologySSHLoginDialogMessage : CreateGenericLoginDialogMessage
    {
        public CreateTopologySSHLoginDialogMessage(Action<ConsulSSHDTO> callback, ConsulTopologyNode topologyNode)
            : base(callback)
        {
            TopologyNode = topologyNode;
        }

        public ConsulTopologyNode TopologyNode { get; private set; }

        public string PreviousLoginName { get; set; }

        /// <summary>
        /// Wraps the SSH data in an argument array to match the Action&lt;ConsulSSHDTO&gt; given as
        /// the callback.
        /// </summary>
        public void Execute(ConsulSSHDTO sshDTO)
        {
            Execute(new object[] { sshDTO });
        }
    }
}
