using Newtonsoft.Json;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// Menu items that belong to the main tabs of the plugin
    /// </summary>
    public class PluginMainMenuItemDTO : PluginElementDTOBase, IPluginMenuItem
    {
        /// <summary>
        /// The action to execute when a plugin button is clicked
        /// </summary>
        [JsonProperty("item")]
        public string Item { get; set; }

        /// <summary>
        /// Workstation-predefined plugin sections
        /// </summary>
        [JsonProperty("mainMenuType")]
        public PluginMainMenuType MainMenuType { get; set; }

        /// <summary>
        /// identifies a custom menu category defined in the menus top level
        /// </summary>
        [JsonProperty("menuCategoryKey")]
        public string MenuCategoryKey { get; set; }

        /// <summary>
        /// Workstation-defined section where this action shall be added
        /// </summary>
        [JsonProperty("location")]
        public PluginLocationDTO<MenuSectionType> Location { get; set; } = new PluginLocationDTO<MenuSectionType>()
        {
            Section = MenuSectionType.Plugin,
            Index = -1
        };
    }
}
