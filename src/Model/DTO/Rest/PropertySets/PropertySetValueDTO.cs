using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.PropertySets
{
    /// <summary>
    /// REST-related DTO representing a value of the property set item.
    /// </summary>
    public class PropertySetValueDTO
    {
        /// <summary>
        /// JSON-mapped value of a property set item.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
