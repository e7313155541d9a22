using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.ViewModel.Enums.Plugin
{
    /// <summary>
    /// Specifies where menus will be inserted into the
    /// WorkStation main menu.
    /// </summary>
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum PluginMainMenuType
    {
        /// <summary>
        /// Top-level menus that plugin menus can be placed in.
        /// </summary>
        File,

        Edit,

        View,

        Tools,

        Window,

        Help,

        Other
    }
}
