/*
 * A cube map entry that reports whether its attribute is recursive.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Dataset
{
    public class CubeDefinitionMapDTO
    {

        [JsonProperty("aimp")]
        public CubeAttributeIndexMapDTO AttributeIndexMap { get; set; }

        [JsonIgnore]
        public bool IsRecursiveAttribute { get {
                // Gives false when the attribute map is absent.
                return AttributeIndexMap?.IsRecursive ?? false;
            } 
        }
    }
}
