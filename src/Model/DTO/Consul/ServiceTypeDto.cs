/*
 * Maps a service type's JSON fields: its numeric id, its names, and lists of other type ids it
 * depends on, starts with and stops with.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.Consul
{
    /// <summary>
    /// Relates IDs with names of service types.
    /// </summary>
    public class ServiceTypeDto
    {
        /// <summary>
        /// TopologyServiceDTO sets this from its tags' TypeId whenever it reads its type.
        /// </summary>
        [JsonProperty("typeId")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Name { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("dependsOn")]
        public List<int> DependantTypeIds { get; set; }

        [JsonProperty("shortName")]
        public string ShortName { get; set; }

        [JsonProperty("startWith")]
        public List<int> StartWithTypeIds { get; set; }

        [JsonProperty("stopWith")]
        public List<int> StopWithTypeIds { get; set; }
    }
}
