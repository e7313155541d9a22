using System.Collections.Generic;
using Workstation.ViewModel.Enums.Plugin;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// The root object for the menus attribute, 
    /// it has been created just to make the model consistent with the existing plugins
    /// </summary>
    public class PluginMenusDTO
    {
        /// <summary>
        /// Single-level menus, where the command is in the ribbon
        /// </summary>
        public List<PluginMenuItemDTO> Items { get; set; }

        /// <summary>
        /// Second-level menus: a menu item within a submenu category
        /// </summary>
        public List<PluginMenuItemDTO> CategoryItems { get; set; }

        /// <summary>
        /// Top-level menu items (a submenu category item)
        /// </summary>
        public List<PluginMainMenuItemDTO> MainMenuItems { get; set; }

        /// <summary>
        /// Menu items to be displayed in the context menu of project objects. These items are handled separately because
        /// they are completely independent from the plugin logic (to add menu items to the ribbon). 
        /// </summary>
        public List<PluginContextMenuItemDTO> ContextMenuItems { get; set; }

        /// <summary>
        /// Custom categories that main-menu items refer to through MenuCategoryKey.
        /// </summary>
        public List<PluginMenuCategoryDTO> MainMenuCategories { get; set; }
    }
}
