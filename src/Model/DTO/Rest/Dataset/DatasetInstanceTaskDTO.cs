using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.Dataset
{
    /// <summary>
    /// Holds the id of the next request message and its dataset.
    /// </summary>
    public class DatasetInstanceTaskDTO : IDTO
    {
        /// <summary>
        /// Next Request Message ID
        /// </summary>
        [JsonProperty("msgid")]
        public string Id { get; set; }

        /// <summary>
        /// Dataset id
        /// </summary>
        public string DatasetId { get; set; }
        
    }
}
