/*
 * Stamps each plugin menu entry with the id of the package that declared it and returns the same
 * list, changed in place. GetPluginMenus assigns the id only to items that have none, prefixes
 * their icon with the package location and image path, and rejects items that belong to another
 * package. The other four methods overwrite the id on every entry and leave icons alone. A null
 * package or an empty list returns the list untouched.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class PluginMenusDTOExtensions
    {
        public static List<PluginMenuItemDTO> GetPluginMenus(this PluginMenusDTO pluginMenusDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginMenusDTO.Items.IsEmpty())
            {
                pluginMenusDTO.Items.ForEach(m =>
                {
                    // The icon is rewritten only on first stamping, so calling this again on the
                    // same items does not prefix the icon twice.
                    if (string.IsNullOrEmpty(m.PackageId))
                    {
                        m.PackageId = pluginPackageDTO.Id;

                        if (!string.IsNullOrWhiteSpace(m.Icon))
                        {
                            // The parts are joined without separators: if the location were "L/"
                            // and the image path "img/", icon "a.png" would become "L/img/a.png".
                            m.Icon = string.Format("{0}{1}{2}", pluginPackageDTO.Location, Constants.PLUGIN_IMAGES_PATH, m.Icon);
                        }
                    }
                    else
                    {
                        // An item that already carries this package's id is left as it is; any
                        // other id is an error.
                        if (m.PackageId != pluginPackageDTO.Id)
                        {
                            throw new ArgumentException("The plugin menu item's package id is already set and should not be changed");
                        }
                    }

                });
            }

            return pluginMenusDTO.Items;
        }

        public static List<PluginMainMenuItemDTO> GetPluginTopMenuSubItems(this PluginMenusDTO pluginMenusDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginMenusDTO.MainMenuItems.IsEmpty())
            {
                // Any existing id is replaced, unlike in GetPluginMenus.
                pluginMenusDTO.MainMenuItems.ForEach(m => m.PackageId = pluginPackageDTO.Id);
            }

            return pluginMenusDTO.MainMenuItems;
        }

        public static List<PluginMenuCategoryDTO> GetPluginTopMenuCategoryDTOs(this PluginMenusDTO pluginMenusDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginMenusDTO.MainMenuCategories.IsEmpty())
            {
                pluginMenusDTO.MainMenuCategories.ForEach(m => m.PackageId = pluginPackageDTO.Id);
            }

            return pluginMenusDTO.MainMenuCategories;
        }

        public static List<PluginMenuItemDTO> GetPluginMenuCategoryItems(this PluginMenusDTO pluginMenusDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginMenusDTO.CategoryItems.IsEmpty())
            {
                pluginMenusDTO.CategoryItems.ForEach(m => m.PackageId = pluginPackageDTO.Id);
            }

            return pluginMenusDTO.CategoryItems;
        }

        public static List<PluginContextMenuItemDTO> GetPluginContextMenuItems(this PluginMenusDTO pluginMenusDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginMenusDTO.ContextMenuItems.IsEmpty())
            {
                pluginMenusDTO.ContextMenuItems.ForEach(m => m.PackageId = pluginPackageDTO.Id);
            }

            return pluginMenusDTO.ContextMenuItems;
        }
    }
}
