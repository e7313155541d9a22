using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// Dataset instance DTO or instantiation manipulation DTO
    /// </summary>
    public class DatasetInstanceRestDTO : IDTO
    {
        /// <summary>
        /// Instance id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Dataset name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Dataset original definition instance id
        /// </summary>
        [JsonProperty("instanceId")]
        public string InstanceId { get; set; }

        /// <summary>
        /// Was result the last operation cube or next task instantiation
        /// </summary>
        [JsonProperty("result")]
        [JsonIgnore]
        public string Result { get; set; }
    }
}
