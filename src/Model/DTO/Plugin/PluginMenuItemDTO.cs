using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// A menu item for the plunigns, a field is added for adding "menus" which allow to add "children",
    /// it has been tried to keep compatibility with the current usage of the "Data" section,
    /// and adding compatibility with Visual Studio Code syntax for other sections.
    /// </summary>
    public class PluginMenuItemDTO : PluginElementDTOBase
    {
        /// <summary>
        /// The keys for the child menu items. This may be a reference to a predefined Workstation action, or a
        /// javascript function to be exceuted when the user clicks on this menu item
        /// </summary>
        [JsonProperty("children")]
        [JsonConverter(typeof(SingleOrArrayJsonConverter<string>))]
        public List<string> Children { get; set; }

        /// <summary>
        /// Defines if the menu item can be executed depending on environment selection.
        /// If the javascript function name is not defined, this property will be ignored. 
        /// </summary>
        [JsonProperty("canExecute")]
        public string CanExecute { get; set; }

        /// <summary>
        /// Defines if the menu item can be executed depending on environment selection.
        /// If the javascript function name is not defined, this property will be ignored. 
        /// </summary>
        [JsonProperty("isVisible")]
        public string IsVisible { get; set; }

        /// <summary>
        /// In case the user wants to display a Window, the Window canonical name shall be specified here
        /// </summary>
        public string WindowKey { get; set; }

        /// <summary>
        /// the predefined Workstation action key (window name) to launch.
        /// If this is absent it means that "Item" is the Javascript function to execute
        /// </summary>
        [JsonProperty("action")]
        public PluginActions Action { get; set; }

        /// <summary>
        /// True whenever Action differs from the enum's default value. An action that is absent or
        /// set to that default means Item is the function to run.
        /// </summary>
        [JsonIgnore]
        public bool IsPredefinedAction => (Action != default(PluginActions));

        /// <summary>
        /// Plugin selector menu item selector.
        /// </summary>
        [JsonProperty("selector")]
        public PluginSelectorDTO Selector { get; set; }
    }
}
