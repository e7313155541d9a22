using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// An attribute entry in a cube definition map, bound from short JSON keys.
    /// </summary>
    public class CubeAttributeIndexMapDTO
    {
        [JsonProperty("atid")]
        public string Id { get; set; }

        [JsonProperty("atnm")]
        public string Name { get; set; }

        /// <summary>
        /// Bound only from the key "recurisve" as spelled here.
        /// </summary>
        [JsonProperty("recurisve")]
        public bool IsRecursive { get; set; }


    }
}
