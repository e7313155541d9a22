using System.Collections.Generic;
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// DTO for the smart folders section
    /// </summary>
    public class PluginSmartFoldersDTO
    {
        /// <summary>
        /// Null when the package defines no smart folders.
        /// </summary>
        [JsonProperty("items")]
        public List<PluginSmartFolderDTO> Items { get; set; }
    }
}
