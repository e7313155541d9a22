/*
 * Builds, after deserialization, a map of nodes keyed by node id from the "nodes" array captured
 * as extension data. Each element becomes both a node and a service, and every service is attached
 * to its node's list. Services whose type ids match end up sharing one ServiceTypeDto instance,
 * which is kept in ServiceType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Workstation.Utils;

namespace Workstation.Model.DTO.Consul
{
    public class RegisteredServiceTypeDTO
    {

        #region [Deserialization]

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Each element is read twice, once as a TopologyNodeDTO and once as a
            // TopologyServiceDTO, from the same JSON object.
            _additionalData["nodes"].ForEach(element =>
            {
                var node = element.ToObject<TopologyNodeDTO>();
                // The fresh node has no service list yet, so one is created here for the Add
                // further down.
                node.Services = new List<TopologyServiceDTO>();
                var service = element.ToObject<TopologyServiceDTO>();
                if (node != null)
                {
                    // The first element for a node name keeps its node object; later elements for
                    // the same node only add their service to it.
                    if (!Nodes.ContainsKey(node.Id))
                    {
                        Nodes[node.Id] = node;
                    }

                    if (service != null)
                    {
                        // Services without a type name take it from the top-level "service" value.
                        if (string.IsNullOrEmpty(service.ServiceType.Name)) 
                        {
                            service.ServiceType.Name = TypeName;
                        }

                        // The first service's type becomes the shared instance; later services
                        // adopt it through UpdateServiceTypeInstance, which keeps their own
                        // instance unless their id is 0 or equals the shared one's id.
                        if (ServiceType == null)
                        {
                            ServiceType = service.ServiceType;
                        }
                        else
                        {
                            service.UpdateServiceTypeInstance(ServiceType);
                        }

                        Nodes[node.Id].Services.Add(service);
                    }
                }
            });
        }

        [JsonIgnore]
        public Dictionary<string, TopologyNodeDTO> Nodes { get; set; } = new Dictionary<string, TopologyNodeDTO>();

        public ServiceTypeDto ServiceType { get; set; }

        #endregion

        [JsonExtensionData]
        private IDictionary<string, JToken> _additionalData;

#pragma warning disable 169
        /// <summary>
        /// The JSON "service" value, used only to fill blank service type names.
        /// </summary>
        [JsonProperty("service")]
        private string TypeName { get; set; }
#pragma warning restore 169
    }
}
