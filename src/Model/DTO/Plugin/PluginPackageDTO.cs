using System.Collections.Generic;
using Newtonsoft.Json;

namespace Workstation.Model.DTO.Plugin
{
    /// <summary>
    /// This is the plugin.json table description
    /// </summary>
    public class PluginPackageDTO : IDTO
    {
        /// <summary>
        /// Plugin filename in the hard drive
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Plugin filename in the hard drive
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File location in the harddrive
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Plugin ID. should be unique, although this is not validated.
        /// It is used also as a prefix for the specific plugin information,
        /// shown in the html code associated with it
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// plugin name that will appear in the ribbons tab
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Valid if the package is loaded and can be used
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Short description for the plugin
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Current version of the plugin
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The insertion points for plugins. this field has been arranged to be similar to the
        /// equivalent Visual Studio Code.
        /// </summary>
        public PluginContributionsDTO Contributions { get; set; }

        /// <summary>
        /// Every plugin can add additional resources and translations in its own directory. 
        /// if this is available, it will be stored here
        /// </summary>
        [JsonIgnore]
        public string ResourceFilesPath { get; set; }

        /// <summary>
        /// List of available files in the Resources folder.
        /// This is shown to allow plugins to dynamically read specific resource items
        /// </summary>
        public List<string> ResourceFiles { get; set; }

        /// <summary>
        /// Path where we have deflated the plugin, to be used for any future execution.
        /// We create a temporary directory based on the plugin name and its version 
        /// </summary>
        [JsonIgnore]
        public string RootFolder { get; set; }
    }
}
