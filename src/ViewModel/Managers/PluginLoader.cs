/*
 * Finds plugin packages as subfolders of a configured root next to the running assembly, reads
 * each folder's JSON config into a package record, and lists its locale resource files. Callers
 * get packages from GetPluginPackages, then pass one to GetStringResources, which picks a locale
 * file by exact culture name or by a generic language fallback and deserializes its strings.
 * GetMainFunction builds an Edge.js function that activates the package's main.js through a loader
 * script in the root folder. An error while parsing a package config or locale file is logged, and
 * that item is skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Logging;
using EdgeJs;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Workstation.Model.DTO.Plugin;
using Workstation.Utils;
using Workstation.ViewModel.Interfaces;
using Workstation.i18N;

namespace Workstation.ViewModel.Managers
{
    public class PluginLoader : IPluginLoader
    {
        private ILog _logger;
		/// <summary>
		/// Supplies RootFolder and ConfigFile, which every path built here depends on; set only in
		/// the constructor.
		/// </summary>
		private IPluginConfiguration _currentConfig;

		public PluginLoader(IPluginConfiguration config)
        {
            _logger                 = LogManager.GetLogger(GetType().FullName);
            _currentConfig          = config;
        }

        /// <summary>
        /// Recovers all plugins packages in the plugins location 
        /// specified in the configurator
        /// </summary>
        /// <returns>All available packages in plugin root folder</returns>
        public Dictionary<string, PluginPackageDTO> GetPluginPackages()
        {
            // The root is resolved against the assembly directory, not the working directory; if
            // it does not exist an empty dictionary is returned.
            string pluginsRootPath                          = Path.Combine(AssemblyUtilities.AssemblyDirectory, _currentConfig.RootFolder);
            Dictionary<string, PluginPackageDTO> packages   = new Dictionary<string, PluginPackageDTO>();
            string configFilePath                           = string.Empty;

            if (Directory.Exists(pluginsRootPath))
            {
                // Only direct subfolders are scanned, and a subfolder without the config file is
                // ignored without logging.
                foreach (string dir in Directory.GetDirectories(pluginsRootPath))
                {
                    configFilePath = Path.Combine(dir, _currentConfig.ConfigFile);

                    if (File.Exists(configFilePath))
                    {
                        try
                        {
                            using (JsonReader reader = new JsonTextReader(File.OpenText(configFilePath)))
                            {
                                JsonSerializer serializer           = new JsonSerializer();
                                // An empty config file deserializes to null, so the next
                                // assignment throws and the catch below logs it. ResourceFilesPath
                                // is plain concatenation with no separator added, so the constant
                                // must supply one.
                                var package = serializer.Deserialize<PluginPackageDTO>(reader);

                                package.Id                          = Guid.NewGuid().ToString();
                                package.FileName                    = Path.GetFileName(configFilePath);
                                package.Location                    = Path.GetFullPath(dir);
                                package.Folder                      = Path.GetFileName(dir);
                                package.ResourceFilesPath           = string.Format("{0}{1}", package.Location, Constants.PLUGIN_RESOURCES_PATH);
                                package.ResourceFiles               = LoadResourceFiles(package.ResourceFilesPath);


                                // Keys are fresh GUIDs, so Add cannot collide, but the same folder
                                // gets a different Id on every scan.
                                packages.Add(package.Id, package);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception skips only this package; the other folders are still
                            // processed.
                            _logger.Error(string.Format("Error parsing json contents from file {0}", configFilePath), ex);
                        }
                    }
                }
            }

            return packages;
        }

        private List<string> LoadResourceFiles(string resourcesFolder)
        {
            var resFilesList = new List<string>();
            if (Directory.Exists(resourcesFolder))
            {
                // The locale format filled with "*" is used as a regular expression, not a file
                // glob, and it is matched unanchored against the full path.
                var localerFiles = Directory.GetFiles(resourcesFolder).Where(f => Regex.Match(f, string.Format(Constants.PLUGIN_LOCALE_FILE_FORMAT, "*")).Success).ToArray();
                foreach (string localeFile in localerFiles)
                {
                    if (File.Exists(localeFile))
                    {
                        try
                        {
                            // Only the file name is kept; GetStringResources compares against
                            // these names and rebuilds the full path from ResourceFilesPath.
                            resFilesList.Add(Path.GetFileName(localeFile));
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(string.Format("Unable to load the plugin at {0}", localeFile), ex);
                        }
                    }
                }
            }
            return resFilesList;
        }

        /// <summary>
        /// Gets the string resources for a given culture.
        /// </summary>
        /// <param name="package">The plugin package holding the string resources.</param>
        /// <param name="culture">The culture to be looked up. If the selected culture is not found, it will looks for a generic localization.</param>
        /// <returns>The strings list in the selected culture</returns>
        public List<PluginStringEntryDTO> GetStringResources(PluginPackageDTO package, CultureInfo culture)
        {
             List<PluginStringEntryDTO> stringResources = new List<PluginStringEntryDTO>();
             var availableLocales = package.ResourceFiles;

             // As no locales are found, returns empty list
            if (!availableLocales.Any())
            {
                return stringResources;
            }

            // Looks for the locale file of the selected culture.
            string localeFileName = string.Format(Constants.PLUGIN_LOCALE_FILE_FORMAT, culture.Name);
            // The exact-culture check is case-sensitive, while the generic-language check below
            // ignores case. For example, with culture "es-ES" the file for "es-ES" is tried first,
            // then the file for the name returned by DecodeLocaleLanguageChar.
            if (!availableLocales.Any(f => f == localeFileName))
            {
                // If not found, tries with the generic language.
                var genericLanguageName = LocalizationUtilities.DecodeLocaleLanguageChar(culture);
                localeFileName = string.Format(Constants.PLUGIN_LOCALE_FILE_FORMAT, genericLanguageName);

                // If still no locales found returns empty list
                if (!availableLocales.Any(f => f.Equals(localeFileName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return stringResources;
                }
            }

            // locales were found - we load this here.
            return LoadStrings(string.Format("{0}{1}", package.ResourceFilesPath, localeFileName));
        }

        /// <summary>
        /// Returns an empty list when the file is missing. If the file has no Strings, AddRange
        /// throws ArgumentNullException, which is caught and logged, and the list stays empty.
        /// </summary>
        private List<PluginStringEntryDTO> LoadStrings(string localeFile)
        {
            List<PluginStringEntryDTO> stringResources = new List<PluginStringEntryDTO>();
            if (File.Exists(localeFile))
            {
                try
                {
                    using (JsonReader reader = new JsonTextReader(File.OpenText(localeFile)))
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        var strings = serializer.Deserialize<PluginResourcesDTO>(reader);

                        stringResources.AddRange(strings.Strings);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("Unable to load the plugin at {0}", localeFile), ex);
                }
            }

            return stringResources;
        }
       
        public Func<object, Task<object>> GetMainFunction(PluginPackageDTO plugin)
        {
            // Doubled braces escape string.Format. The '../' paths are resolved by Node's require,
            // with the loader taken from RootFolder and the script from the package folder. Each
            // call creates a new function.
            return Edge.Func(string.Format(@"{{ 
                            let loader=require('../{0}/plugin_loader.js');
                            let activatedPlugin=loader.activatePlugin('../{0}/{1}/{2}');
                            return activatedPlugin;
                        }}", _currentConfig.RootFolder, plugin.Folder, "main.js"));
        }

        public string GetLocalFilePath(PluginPackageDTO package, string fileName)
        {
            // Unlike GetPluginPackages, this path is not combined with the assembly directory, and
            // it uses forward slashes.
            return string.Format("{0}/{1}/{2}", _currentConfig.RootFolder, package.Folder, fileName);
        }
    }
}
