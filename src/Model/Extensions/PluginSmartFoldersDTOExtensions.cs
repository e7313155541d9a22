/*
 * Stamps each plugin smart folder with its package id and, on first stamping, turns both its icon
 * and its selected icon into paths under the package location and image folder. Items already
 * tagged with this package are left alone, items tagged with another package throw
 * ArgumentException, and the same list is returned after being changed in place.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class PluginSmartFoldersDTOExtensions
    {
        public static List<PluginSmartFolderDTO> GetSmartFolderItems(this PluginSmartFoldersDTO pluginSmartFolderDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginSmartFolderDTO.Items.IsEmpty())
            {
                pluginSmartFolderDTO.Items.ForEach(s =>
                {
                    if (string.IsNullOrEmpty(s.PackageId))
                    {
                        s.PackageId = pluginPackageDTO.Id;

                        if (!string.IsNullOrWhiteSpace(s.Icon))
                        {
                            s.Icon = string.Format("{0}{1}{2}", pluginPackageDTO.Location, Constants.PLUGIN_IMAGES_PATH, s.Icon);
                        }

                        // Each icon is checked on its own, so a folder may get one icon prefixed
                        // while the other stays empty.
                        if (!string.IsNullOrWhiteSpace(s.SelectedIcon))
                        {
                            s.SelectedIcon = string.Format("{0}{1}{2}", pluginPackageDTO.Location, Constants.PLUGIN_IMAGES_PATH, s.SelectedIcon);
                        }
                    }
                    else
                    {
                        if (s.PackageId != pluginPackageDTO.Id)
                        {
                            throw new ArgumentException("The plugin smart folder item's package id is already set and should not be changed");
                        }
                    }
                });
            }

            return pluginSmartFolderDTO.Items;
        }
    }
}
