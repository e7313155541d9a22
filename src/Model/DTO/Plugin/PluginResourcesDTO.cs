/*
 * Shape of a plugin's resources: a "strings" array of key/value entries.
 */
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    public class PluginResourcesDTO
    {
        [JsonProperty("strings")]
        public PluginStringEntryDTO[] Strings { get; set; }
    }

    public class PluginStringEntryDTO
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
