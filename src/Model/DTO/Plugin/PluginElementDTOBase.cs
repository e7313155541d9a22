using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Base DTO for menu items
    /// </summary>
    public abstract class PluginElementDTOBase
    {
        /// <summary>
        /// Plugin, property, etc. full path
        /// </summary>
        [JsonIgnore]
        public string PackageId { get; set; }

        /// <summary>
        /// plugin type specific unique identifier
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// DisplayName, Command and Icon are shared by every plugin element that derives from this
        /// base.
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

    }

}
