/*
 * Supplies the plugin configuration file name and the plugin root folder name as fixed relative
 * strings.
 */
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class PluginConfig : IPluginConfiguration
    {
        public string ConfigFile => @"workstation.json";

        public string RootFolder => @"Plugins";
    }
}
