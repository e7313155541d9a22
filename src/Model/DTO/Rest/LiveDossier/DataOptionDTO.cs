/*
 * Holds the partial retrieval and partial update options, bound from "partialRetrieval" and
 * "partialUpdate".
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    public class DataOptionDTO
    {
        [JsonProperty("partialRetrieval")]
        public PartialRetrieveDTO PartialRetrieveDTO { get; set; }
        [JsonProperty("partialUpdate")]
        public PartialUpdateDTO PartialUpdateDTO { get; set; }
    }
}
