/*
 * Stamps each plugin property tab with its package id and, on first stamping, prefixes its icon
 * with the package location and image path, the same way menu items are handled. The list is
 * changed in place and returned. A tab that already belongs to another package makes the call
 * throw ArgumentException.
 */
using System;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Extensions
{
    public static class PluginPropertiesDTOExtensions
    {
        public static System.Collections.Generic.List<PluginPropertyTabDTO> GetPropertiesItems(this PluginPropertiesDTO pluginPropertiesDTO, PluginPackageDTO pluginPackageDTO)
        {
            if (pluginPackageDTO != null && !pluginPropertiesDTO.Items.IsEmpty())
            {
                pluginPropertiesDTO.Items.ForEach(s =>
                {
                    if (string.IsNullOrEmpty(s.PackageId))
                    {
                        s.PackageId = pluginPackageDTO.Id;

                        if (!string.IsNullOrWhiteSpace(s.Icon))
                        {
                            s.Icon = string.Format("{0}{1}{2}", pluginPackageDTO.Location, Constants.PLUGIN_IMAGES_PATH, s.Icon);
                        }
                    }
                    else
                    {
                        // Tabs already stamped with this package are skipped, so repeated calls
                        // leave their icons unchanged.
                        if (s.PackageId != pluginPackageDTO.Id)
                        {
                            throw new ArgumentException("The plugin property tab item's package id is already set and should not be changed");
                        }
                    }
                });
            }

            return pluginPropertiesDTO.Items;
        }
    }
}
