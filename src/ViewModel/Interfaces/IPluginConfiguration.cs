/*
 * Gives a plugin's configuration file and root folder as read-only strings.
 */
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.ViewModel.Interfaces
{
    public interface IPluginConfiguration
    {
        string ConfigFile { get; }
        string RootFolder { get; }
    }
}
