/*
 * Pairs an object id with its binary payload, read from the JSON field data.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO
{
    public class BinaryInfoDTO
    {
        public string Id { get; set; }

        [JsonProperty("data")]
        public string BinaryData { get; set; }
    }
}
