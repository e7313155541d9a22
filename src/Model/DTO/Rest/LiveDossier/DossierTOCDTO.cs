using Newtonsoft.Json;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    /// <summary>
    /// Dossier table of contents data
    /// </summary>
    public class DossierTOCDTO
    {
        /// <summary>
        /// Current page key inside the table of contents.
        /// </summary>
        [JsonProperty("cpk")]
        public string CurrentPageKey { get; set; }
    }
}
