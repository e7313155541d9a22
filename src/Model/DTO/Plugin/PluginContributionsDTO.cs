/*
 * Groups the sections a plugin package contributes: menus, smart folders, windows, property tabs
 * and object editors.
 */
using System.Collections.Generic;

namespace Workstation.Model.DTO.Plugin
{
    public class PluginContributionsDTO
    {
        public PluginMenusDTO Menus { get; set; }
        public PluginSmartFoldersDTO SmartFolders { get; set; }
        public List<PluginWindowConfigurationDTO> Windows { get; set; }
        public PluginPropertiesDTO Properties { get; set; }

        public List<PluginObjectEditorDTO> ObjectEditors { get; set; }
    }
}
