/*
 * Holds a bulk REST result: status, plus succeeded and failed elements read from JSON keys success
 * and error.
 */
using Newtonsoft.Json;
using Workstation.Model.DTO;

namespace Workstation.Model.Services.Rest
{
    public class RestStatusBulkResponse
    {
        public RestStatus Status { get; set; }

        [JsonProperty("success")]
        public EVRELORObjectDTO[] SucessfullElements { get; set; }

        [JsonProperty("error")]
        public BulkRestError[] FailedElements { get; set; }
    }
}
