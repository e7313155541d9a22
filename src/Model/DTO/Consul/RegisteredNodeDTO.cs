/*
 * Deserializes a registered node, routing its JSON "Services" array into the nested Node's service
 * list rather than keeping a copy of its own.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.Consul
{
    /// <summary>
    /// Represents a node registered in Consul.
    /// </summary>
    public class RegisteredNodeDTO
    {
        public TopologyNodeDTO Node { get; set; }

        #region [Deserialization]

        [JsonProperty("Services")]
        private List<TopologyServiceDTO> Services
        {
            // Writes straight through to Node, so Node must already be set when this runs or the
            // assignment throws.
            set
            {
                Node.Services = value;
            }
        }

        #endregion
    }
}
