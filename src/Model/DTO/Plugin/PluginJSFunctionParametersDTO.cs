using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Utils.Extensions;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Represents the parameters that are sent along with the Javascript function
    /// </summary>
    public class PluginJSFunctionParametersDTO
    {
        /// <summary>
        /// The selected object's name
        /// </summary>
        [JsonProperty("objName")]
        public string SelectedObjectName { get; set; }

        /// <summary>
        /// The selected object's ID
        /// </summary>
        [JsonProperty("objId")]
        public string SelectedObjectId { get; set; }

        /// <summary>
        /// PluginId, PluginName and PluginVersion are filled together by PopulatePluginParameters.
        /// </summary>
        [JsonProperty("pluginId")]
        public string PluginId { get; set; }

        [JsonProperty("pluginName")]
        public string PluginName { get; set; }

        [JsonProperty("pluginVersion")]
        public string PluginVersion { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        /// <summary>
        /// Fills the plugin related parameters from the given package
        /// </summary>
        /// <param name="plugin">The plugin package</param>
        public void PopulatePluginParameters(PluginPackageDTO plugin)
        {
            // A null package throws here, before any field is read.
            plugin.EnsureObjectNotNull(nameof(plugin));
            PluginId      = plugin.Id;
            PluginName    = plugin.Name;
            PluginVersion = plugin.Version;
        }

        [JsonProperty("availableEnvironments")]
        public List<PluginEnvironmentInformationDTO> AvailableEnvironments { get; set; }

        [JsonProperty("environment")]
        public PluginEnvironmentInformationDTO Environment { get; set; }

        /// <summary>
        /// Privileges are passed to scripts as plain integers.
        /// </summary>
        [JsonProperty("privileges")]
        public List<int> Privileges { get; set; }

        [JsonProperty("project")]
        public PluginProjectInfoDTO Project { get; set; }

        [JsonProperty("folder")]
        public PluginFolderInfoDTO Folder { get; set; }

        [JsonProperty("smartFolderType")]
        public string SmartFolderType { get; set; }
    }
}
