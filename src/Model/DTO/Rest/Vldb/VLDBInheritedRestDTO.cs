using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Vldb
{
    /// <summary>
    /// Rest data transfer object class for storing inherited property data
    /// No html encoding for inherited value
    /// </summary>
    public class VLDBInheritedRestDTO
    {
        /// <summary>
        /// Property value
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public object Value { get; set; }

        /// <summary>
        /// Version level
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level { get; set; }
    }
}
