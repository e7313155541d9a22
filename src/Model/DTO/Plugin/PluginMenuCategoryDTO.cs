/*
 * Describes a custom main-menu category that a plugin places after one of the predefined main menu
 * types.
 */
using Newtonsoft.Json;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    public class PluginMenuCategoryDTO : PluginElementDTOBase
    {
        [JsonProperty("item")]
        public string Item { get; set; }

        [JsonProperty("insertAfterCategory")]
        public PluginMainMenuType InsertAfterCategory { get; set; }
    }
}
