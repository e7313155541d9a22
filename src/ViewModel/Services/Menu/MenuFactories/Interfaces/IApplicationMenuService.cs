using Workstation.Model.Domain.Plugin;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces
{
    /// <summary>
    /// Defines base members mandatory for each menu class
    /// </summary>
    public interface IApplicationMenuService
    {
        /// <summary>
        /// Looks up a plugin menu by plugin id and menu key.
        /// </summary>
        PluginMenuDataItem GetPluginMenu(string pluginId, string MenuKey);
    }
}
