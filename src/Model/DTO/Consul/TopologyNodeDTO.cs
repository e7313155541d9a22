using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.Consul
{
    /// <summary>
    /// Represents a node to visualise in the topology.
    /// </summary>
    public class TopologyNodeDTO
    {
        /// <summary>
        /// The node name doubles as the identifier, so two nodes with the same name collapse into
        /// one dictionary entry.
        /// </summary>
        public string Id => Name;

        /// <summary>
        /// The node's name defined in Consul.
        /// </summary>
        [JsonProperty("node")]
        public string Name { get; set; }

        /// <summary>
        /// The node's IP address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Mapped from "serviceControl"; tells whether services on this node may be started or
        /// stopped.
        /// </summary>
        [JsonProperty("serviceControl")]
        public bool CanBeControlled { get; set; }

        /// <summary>
        /// Null after plain deserialization unless set by RegisteredNodeDTO or
        /// RegisteredServiceTypeDTO.
        /// </summary>
        public List<TopologyServiceDTO> Services { get; set; }
    }
}
