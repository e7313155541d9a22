/*
 * Cube definition bound from short JSON keys, and its filter flag is taken from the first data
 * entry.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using System.Linq;

namespace Workstation.Model.DTO.Rest.Dataset
{
    public class CubeDefinitionDTO
    {
        [JsonProperty("btb")]
        [JsonConverter(typeof(StringSerializeConverter))]
        public string Blocks { get; set; }

        [JsonProperty("datap")]
        public CubeDefinitionDataDTO[] Definition { get; set; }

        [JsonProperty("prs")]
        [JsonConverter(typeof(StringSerializeConverter))]
        public string Properties { get; set; }

        [JsonIgnore]
        public bool CanApplyFilter {
            get {
                // Only the first entry is checked, and a null or empty Definition gives false.
                return Definition?.FirstOrDefault()?.CanApplyFilter ?? false;
            }
        }
    }
}
