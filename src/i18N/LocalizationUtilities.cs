/*
 * Builds string tables for the user-interface language from compiled XAML resource dictionaries.
 * The source dictionary is loaded once and cached. For a given culture, its translated entries are
 * laid over a copy of the source dictionary, with keys compared case-insensitively. The locale
 * file is chosen by the exact culture name if a resource exists for it, or else by the two-letter
 * language, with Chinese split into Simplified and Traditional. The module also lists the locales
 * that have translation resources. It can write localized strings into the localization dictionary
 * already merged into an application's resources.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Workstation.Utils;
using System.Windows;
using Workstation.ViewModel.Services;
using Workstation.ViewModel;
using System;
using System.Collections.Generic;
using Common.Logging;
using Workstation.ViewModel.Managers;

namespace Workstation.i18N
{
    public static class LocalizationUtilities
    {
        /// <summary>
        /// Pack URI of a locale's XAML, given {0} as the assembly name and {1} as the locale.
        /// </summary>
        private static readonly string LOCALIZATION_FILE_PATH_FORMAT = "pack://application:,,,/{0};component/i18N/Assets/Workstation.Localization.{1}.xaml";
        private static readonly string DEFAULT_SOURCE_LOCALE_FILENAME = "pack://application:,,,/{0};component/i18N/Workstation.Localization.Source.xaml";
        /// <summary>
        /// Relative path of a locale's compiled resource. It is used to test whether a locale
        /// exists and to pull locale names out of resource file names.
        /// </summary>
        private static readonly string LOCALIZATION_RESOURCE_PATH = "i18N/Assets/Workstation.Localization.{0}.baml";
        private static readonly string SIMPLIFIED_CHINESE_LOCALE_NAME = "zh-Hans";
        private static readonly string TRADITIONAL_CHINESE_LOCALE_NAME = "zh-Hant";

        private static ILog _logger = LogManager.GetLogger(typeof(LocalizationUtilities).FullName);

        /// <summary>
        /// Filled on first use and reused by every later call.
        /// </summary>
        static Dictionary<string, string> _defaultResources = null;

        public static Dictionary<string, string> GetLocalizedResources(CultureInfo localeCulture)
        {
            Dictionary<string, string> defaultResources = GetDefaultLocalizedResources();
            // With no culture, the cached source dictionary itself is returned, so changes a
            // caller makes to it show up in later results.
            if (localeCulture == null)
                return defaultResources;
            // And now override any specific resources; a locale without its own dictionary keeps the source strings.
            ResourceDictionary resources = AssemblyHelpers.GetInstance().ResourceExists(string.Format(LOCALIZATION_RESOURCE_PATH, GetLocaleLanguageChar(localeCulture)))
                ? GetLocalizedResourceDictionary(localeCulture) : new ResourceDictionary();

            ICollection keys = resources.Keys;
            // A copy, so that overriding entries never touches the cached source dictionary.
            Dictionary<string, string> resourceDic = new Dictionary<string, string>(defaultResources, StringComparer.OrdinalIgnoreCase);
            foreach (string key in keys)
            {
                try
                {
                    var localizedValue = resources[key] as string;
                    // Each dictionary key can fan out to several resource keys, and each of them
                    // gets the same translated text.
                    List<string> translatedKeys = TranslatedKeys.GetResourceKeys(key);
                    // An empty translation leaves the source text in place.
                    if (!String.IsNullOrEmpty(localizedValue))
                    {
                        translatedKeys?.ForEach((resourceKey) =>
                        {
                            resourceDic[resourceKey] = localizedValue;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failing key is logged at debug level and skipped, so one bad entry does
                    // not stop the rest from loading.
                    _logger.Debug($"Could not load {key} resource for  {localeCulture.TwoLetterISOLanguageName}", ex);
                }
            }

            return resourceDic;
        }

        private static Dictionary<string, string> GetDefaultLocalizedResources()
        {
            if (_defaultResources == null)
            {
                // A null culture selects the source dictionary rather than a locale one.
                ResourceDictionary resources = GetLocalizedResourceDictionary(null);

                ICollection keys = resources.Keys;
                var defaultResourceDic = new Dictionary<string, string>(resources.Count, StringComparer.OrdinalIgnoreCase);

                foreach (var key in keys)
                {
                    // Values that are not strings are stored as null.
                    defaultResourceDic[key as string] = resources[key] as string;
                }
                _defaultResources = defaultResourceDic;
            }


                return _defaultResources;
        }

        private static ResourceDictionary GetLocalizedResourceDictionary(CultureInfo localeCulture)
        {
            var sourceFilePath = GetLocXAMLFilePath(localeCulture);

            // Setting Source loads the XAML right away, so a missing file throws here.
            var resources = new ResourceDictionary
            {
                Source = new Uri(sourceFilePath, UriKind.Absolute)
            };
            return resources;
        }

        private static string GetLocXAMLFilePath(CultureInfo localeCulture)     
        {
            string assemblyName = AssemblyUtilities.AssemblyName;
            if (localeCulture != null)
            {
                string locale = GetLocaleLanguageChar(localeCulture);

                return string.Format(LOCALIZATION_FILE_PATH_FORMAT, assemblyName, locale);
            }

            return string.Format(DEFAULT_SOURCE_LOCALE_FILENAME, assemblyName);
        }

        public static string GetLocaleLanguageChar(CultureInfo localeCulture)
        {
            // An exact culture-name resource, such as one for pt-BR, takes precedence over the
            // language-only fallback.
            if (TryGetLocaleByName(localeCulture))
            {
                return localeCulture.Name;
            }
            //If looking for an exact name match did not find anything, let's see
            //if we can decode the locale language.
            return DecodeLocaleLanguageChar(localeCulture);
        }

        public static string DecodeLocaleLanguageChar(CultureInfo localeCulture)
        {
            var locale = localeCulture.TwoLetterISOLanguageName;
            //Deal with Chinese, which has two versions, Traditional and Simplified.
            if (locale == "zh")
            {
                // Chinese is told apart by the culture's parent chain, so cultures under zh-Hant
                // ("zh-TW", "zh-HK", "zh-MO") map to zh-Hant and any other "zh" maps to zh-Hans.
                if (IsTraditionalChinese(localeCulture))
                {
                    locale = TRADITIONAL_CHINESE_LOCALE_NAME;
                }
                else
                {
                    locale = SIMPLIFIED_CHINESE_LOCALE_NAME;
                }

            }

            return locale;
        }

        private static bool IsTraditionalChinese(CultureInfo culture)
        {
            // Walks up the parent chain and stops at the invariant culture, whose name is empty.
            for (var c = culture; c != null && !string.IsNullOrEmpty(c.Name); c = c.Parent)
            {
                // "zh-CHT" is the older name of the Traditional Chinese culture.
                if (c.Name.Equals(TRADITIONAL_CHINESE_LOCALE_NAME, StringComparison.OrdinalIgnoreCase) ||
                    c.Name.Equals("zh-CHT", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static bool TryGetLocaleByName(CultureInfo localeCulture)
        {
            // For example, fr-FR is checked as "i18N/Assets/Workstation.Localization.fr-FR.baml".
            var resourceFile = string.Format(LOCALIZATION_RESOURCE_PATH, localeCulture.Name);
            return AssemblyHelpers.GetInstance().ResourceExists(resourceFile);
        }
        
        public static CultureInfo GetCultureInfo(string localeName)
        {
            // Returns the first culture whose name, display name, or two- or three-letter code
            // matches exactly, or null if none does.
            return CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(ci =>
                ci.Name == localeName ||
                ci.DisplayName == localeName ||
                ci.TwoLetterISOLanguageName == localeName ||
                ci.ThreeLetterISOLanguageName == localeName ||
                ci.ThreeLetterWindowsLanguageName == localeName
                );
        }

        static void ReplaceLocaleResourceDictionary(ResourceDictionary resources, ILocalizedResources localizedResources)
        {
            int resourceIndex = GetCurrentLocalizedResourcesIndex(resources);
            // If no localization dictionary is merged, nothing is replaced.
            if (-1 == resourceIndex) return;

            var rd = resources.MergedDictionaries[resourceIndex];
            var keys = rd.Keys;
            var dic = localizedResources.Resources;
            if (dic != null)
                foreach (string key in keys)
                {
                    // Only keys that the merged dictionary already has are updated. Extra keys in
                    // the new strings are ignored.
                    if (dic.ContainsKey(key))
                        rd[key] = dic[key];
                }
        }

        private static int GetCurrentLocalizedResourcesIndex(ResourceDictionary resources)
        {
            int index = -1;
            // Stops at the first merged dictionary whose source path contains ".Localization.".
            for (int i = 0; i < resources.MergedDictionaries.Count; i++)
            {
                // A merged dictionary with a null Source is skipped.
                if (resources.MergedDictionaries[i].Source?.OriginalString.Contains(".Localization.") == true)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        public static IEnumerable<CultureInfo> GetTranslationLocales()
        {
            try
            {
                // The locale part of the path becomes a capture group, so replacing the whole
                // match with $1 leaves only the locale. For example,
                // "i18N/Assets/Workstation.Localization.fr.baml" becomes "fr".
                string pattern = string.Format(LOCALIZATION_RESOURCE_PATH, @"((?!\*)[^*]*)");
                var files = AssemblyHelpers.GetTranslationResources();
                // Select runs lazily, so the cultures are built when the caller enumerates the
                // result.
                return files.Select(f => Regex.Replace(f, pattern, @"$1", RegexOptions.IgnoreCase))
                    .Select(r => new CultureInfo(r));
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                // If building the query fails, the error is logged and no locales are returned.
                return new List<CultureInfo>();
            }
        }

        public static void LoadLocalizedResources(ResourceDictionary resources, IPluginManager pluginManager )
        {
            ILocalizedConstantsService locService = ViewModelLocator.LocalizedConstants;
            var localizedResources = locService.LocalizedConstantResources;
            // When a plugin manager is given, the strings returned by LoadPluginStringResources
            // are used in place of the service's constant resources.
            if (null != pluginManager)
                localizedResources = locService.LoadPluginStringResources(pluginManager);
            
                //Now merge locale resources into resource dictionary.
                ReplaceLocaleResourceDictionary(resources, localizedResources);
        }
    }
}
