using System.Collections.Generic;
using System.Windows.Media;
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using Workstation.Utils;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// DTO for the individual object representing a Smart Folder
    /// </summary>
    public class PluginSmartFolderDTO : PluginElementDTOBase
    {
        /// <summary>
        /// Console ribbon color
        /// </summary>
        [JsonProperty("ribbonColor")]
        string _ribbonColor { get; set; }

        /// <summary>
        /// Ribbon color for this plugin, it'll be used only for the first level menu items bar
        /// </summary>
        public Color RibbonColor
        {
            // The color is parsed from the private string every time it is read. It cannot be set
            // from code, only from the JSON "ribbonColor".
            get { return _ribbonColor.ToColor(); }
        }

        /// <summary>
        /// Normally used for a context menu, 
        /// Currently unused in Workstation. 
        /// </summary>
        [JsonProperty("selectedIcon")]
        public string SelectedIcon { get; set; }
        
        /// <summary>
        /// List of browsing types for which to apply a smart filder. 
        /// </summary>
        [JsonProperty("browsingTypes")]
        [JsonConverter(typeof(SingleOrArrayJsonConverter<PluginObjectType>))]
        public List<PluginObjectType> BrowsingObjectTypes { get; set; }

        /// <summary>
        /// It designates the menu to be displayed if the button has been clicked
        /// </summary>
        [JsonProperty("buttonMenu")]
        public string ButtonMenu { get; set; }

        /// <summary>
        /// Menu to launch when a node is double clicked
        /// </summary>
        [JsonProperty("doubleClickMenu")]
        public string DoubleClickMenu { get; set; }

        /// <summary>
        /// An Object Type structure describing which objects this smart folder browsing is based on
        /// </summary>
        /// <example>
        ///  "baseType": {"type": 1, "subtype": -1000133}
        /// </example>
        [JsonProperty("baseType")]
        public string BaseType { get; set; }

        /// <summary>
        /// Workstation-defined section where this action shall be added
        /// </summary>
        [JsonProperty("location")]
        public PluginLocationDTO<PluginSmartFolderSection> Location { get; set; } = new PluginLocationDTO<PluginSmartFolderSection>()
        {
            Section = PluginSmartFolderSection.Other,
            Index   = -1
        };
    }
}
