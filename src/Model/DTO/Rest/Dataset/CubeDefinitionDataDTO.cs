/*
 * A cube data entry whose type decides whether filtering is allowed.
 */
using Newtonsoft.Json;


namespace Workstation.Model.DTO.Rest.Dataset
{
    public class CubeDefinitionDataDTO
    {
        private const int NON_RA_MDX_TYPE = 2;
        

        public CubeDefinitionMapsDTO Maps { get; set; }

        [JsonProperty("xt")]
        public int DataItemType { get; set; }

        [JsonIgnore]
        public bool CanApplyFilter {
            get {
                // Type 2 depends on a recursive attribute. Every other type, including 0 when "xt"
                // is absent, gives true.
                if(DataItemType == NON_RA_MDX_TYPE)
                {
                    return Maps?.HasRecursiveAttribute ?? false;
                }
                return true;
            }
        }
    }
}
