/*
 * Holds the cube's attribute maps, and only the first one counts.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Workstation.Model.DTO.Rest.Dataset
{
    public class CubeDefinitionMapsDTO
    {

        [JsonProperty("amps")]
        public CubeDefinitionMapDTO[] Maps { get; set; }

        [JsonIgnore]
        public bool HasRecursiveAttribute
        {
            get {
                // Comparing with true turns a null chain into false.
                return Maps?.FirstOrDefault()?.IsRecursiveAttribute == true;
            }
        }
    }
}
