using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services.Menu.Interfaces;

namespace Workstation.ViewModel.Services.Menu.MenuFactories.Interfaces
{
    /// <summary>
    /// Defines base members mandatory for each menu class
    /// </summary>
    public interface IMenuFactoryBase
    {
        /// <summary>
        /// Builds a menu
        /// </summary>
        /// <param name="menu">The menu mode</param>
        /// <returns>MenuDataItem</returns>
        MenuDataItem GetMenu(MenuItems menu);
        
        /// <summary>
        /// Count of all menus
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Gets a plugin menu
        /// </summary>
        /// <param name="pluginKey">The key of plugin</param>
        /// <param name="menuKey">The key of the menu to build</param>
        /// <returns>PluginMenuDataItem</returns>
        PluginMenuDataItem GetPluginMenu(string pluginKey, string menuKey);
        
        /// <summary>
        /// Gets plugin menu category id. It returns MenuItems.Workstation or MenuItems.RDossier or MenuItems.PluginsBrowser depending 
        /// on which menu category the plugin menu should belong to
        /// </summary>
        /// <param name="pluginKey">The key of plugin</param>
        /// <param name="menuKey">The key of the menu to build</param>
        /// <returns>MenuItems.Workstation or MenuItems.RDossier or MenuItems.PluginsBrowser depending on which menu category the plugin menu should belong to</returns>
        MenuItems GetPluginMenuCategoryId(string pluginKey, string menuKey);
    }
}
