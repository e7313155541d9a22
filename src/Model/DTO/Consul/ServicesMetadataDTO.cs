/*
 * Groups the service type definitions and the service group definitions into one deserializable
 * object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Workstation.Utils;

namespace Workstation.Model.DTO.Consul
{
    public class ServicesMetadataDTO : IDTO
    {
        public List<ServiceTypeDto> ServiceTypes { get; set; }

        public List<TopologyGroupMetadataDTO> ServiceGroups { get; set; }
    }
}
