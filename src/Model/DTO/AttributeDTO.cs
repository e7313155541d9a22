/*
 * An object DTO whose constructor fixes Type and Subtype to Attribute; the JSON field
 * projectObject maps to IsMappedToProject.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO
{
    public class AttributeDTO : EVRELORObjectDTO
    {
        
        public AttributeDTO()
        {
            Type = ObjectType.Attribute;
            Subtype = ObjectSubtype.Attribute;
        }

        [JsonProperty("projectObject")]
        public bool IsMappedToProject { get; set; }
    }
}
