using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// An item that is added to the context  menu in project objects
    /// </summary>
    public class PluginContextMenuItemDTO : PluginElementDTOBase, IPluginMenuItem
    {
        /// <summary>
        /// Class enum for each of the object types to which the menu item should be added to
        /// </summary>
        [JsonProperty("objectTypes")]
        [JsonConverter(typeof(SingleOrArrayJsonConverter<PluginObjectType>))]
        public List<PluginObjectType> ObjectTypes { get; set; }

        /// <summary>
        /// the name of the Javascript function to execute the "action"
        /// </summary>
        [JsonProperty("item")]
        public string Item { get; set; }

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
