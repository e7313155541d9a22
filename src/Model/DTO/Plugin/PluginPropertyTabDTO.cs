/*
 * Describes a tab that a plugin adds to the object properties dialog. It gives the object types it
 * applies to, the names that decide whether it is visible and enabled, and its place among the
 * tabs.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// DTO for Properties dialog Tab object
    /// </summary>
    public class PluginPropertyTabDTO : PluginElementDTOBase
    {
        [JsonProperty("objectTypes")]
        [JsonConverter(typeof(SingleOrArrayJsonConverter<PluginObjectType>))]
        public List<PluginObjectType> ObjectTypes { get; set; }

        /// <summary>
        /// This holds a name, not a flag, as CanExecute does; PluginMenuItemDTO uses such names for
        /// Javascript functions.
        /// </summary>
        public string IsVisible { get; set; }

        public string CanExecute { get; set; }

        /// <summary>
        /// Object location within the Window
        /// </summary>
        public PluginLocationDTO<PropertiesTabsSection> Location { get; set; } = new PluginLocationDTO<PropertiesTabsSection>()
        {
            Section = PropertiesTabsSection.Plugin,
            Index   = -1
        };
        
    }
}
