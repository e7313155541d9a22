using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Represents an entry instance for the "selector" property in menu items schema.
    /// </summary>
    public class PluginSelectorDTO
    {
        /// <summary>
        /// The selector type: uses a selector item chosen by the user in previous occasions. Possible values: "userSelector", "singleUserSelector", "folderSelector", "singleFolderSelector", "objectSelector" and "singeObjectSelector".
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// The default name spefied by the package / plugin. This will be used only if no item has been selected yet
        /// </summary>
        [JsonProperty("descriptionKey")]
        public string DescriptionKey { get; set; }

        /// <summary>
        /// The default tooltip spefied by the package / plugin. This will be used only if no item has been selected yet
        /// </summary>
        [JsonProperty("tooltipKey")]
        public string TooltipKey { get; set; }

        /// <summary>
        /// Defines if the menu item can be executed depending on environment properties.
        /// If the javascript function name is not defined, this property will be ignored. 
        /// </summary>
        public string EnvironmentCanExecute { get; set; }

        /// <summary>
        /// Defines if the menu item can be executed depending on the selected object properties.
        /// If the javascript function name is not defined, this property will be ignored.
        /// </summary>
        public string ObjectCanExecute { get; set; }
    }
}
