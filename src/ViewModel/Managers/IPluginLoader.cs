/*
 * Loads plugin packages keyed by string and reads a package's string entries for a culture. It
 * resolves a package's main entry as an asynchronous function from object to object, and maps a
 * package and file name to a local file path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Workstation.Model.DTO.Plugin;

namespace Workstation.ViewModel.Managers
{
    public interface IPluginLoader
    {
        Dictionary<string, PluginPackageDTO> GetPluginPackages();
        List<PluginStringEntryDTO> GetStringResources(PluginPackageDTO package, CultureInfo culture);

        Func<object, Task<object>> GetMainFunction(PluginPackageDTO plugin);

        string GetLocalFilePath(PluginPackageDTO package, string fileName);
    }
}
