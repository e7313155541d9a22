using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO.Rest.Vldb
{
    /// <summary>
    /// Rest data transfer object class for storing porperty data
    /// </summary>
    public class VLDBPropertyDTO
    {
        /// <summary>
        /// Property name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Property value
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; set; }

        /// <summary>
        /// Property default value
        /// </summary>
        [JsonProperty("defaultValue", NullValueHandling = NullValueHandling.Ignore)]
        public object DefaultValue { get; set; }

        /// <summary>
        /// Property value type
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public int Type { get; set; }

        /// <summary>
        /// Inherited value and version level
        /// </summary>
        [JsonProperty("inherited", NullValueHandling = NullValueHandling.Ignore)]
        public VLDBInheritedRestDTO Inherited { get; set; }
    }

    /// <summary>
    /// Rest data transfer object class for storing VLDB property set data
    /// </summary>
    public class VLDBPropertySetDTO
    {
        /// <summary>
        /// Property set name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Properties 
        /// </summary>
        [JsonProperty("properties")]
        public List<VLDBPropertyDTO> Properties { get; set; }
    }
}
