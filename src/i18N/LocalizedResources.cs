using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Common.Logging;
using Workstation.Utils;

namespace Workstation.i18N
{
    /// <summary>
    /// A class that holds all string resources for a given locale.
    /// </summary>
    public class LocalizedResources : ILocalizedResources
    {
        /// <summary>
        /// Holds all translated string resources in a locale.
        /// </summary>
        /// <remarks>
        /// The keys are case-insensitive.
        /// </remarks>
        private readonly Dictionary<string, string> _resourceDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Static and initialized before the default instance below, because field initializers run
        /// in textual order and that constructor logs through this logger.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(LocalizedResources).FullName);
        /// <summary>
        /// All translated string resources in a locale, in read-only Form.
        /// </summary>
        /// <returns>Returns a read-only dictionary object, which holds all resource string keys and their values.</returns>
        public ReadOnlyDictionary<string, string> Resources => _resources ?? (_resources = new ReadOnlyDictionary<string, string>(_resourceDictionary));

        /// <summary>
        /// Created lazily over the same dictionary, so later AddResource calls show through it.
        /// </summary>
        private ReadOnlyDictionary<string, string> _resources;

        /// <summary>
        /// Use the create method instead.
        /// </summary>
        /// <param name="localeCulture"></param>
        /// <param name="throwException"></param>
        private LocalizedResources(CultureInfo localeCulture = null, bool throwException = false)
        {
            // A null culture leaves _localeName null, so LocaleName reports "Default" and
            // IsResourcesOf(null) returns true for this instance.
            _localeName = localeCulture?.Name;
            try
            {
                // Replaces the case-insensitive dictionary from the field initializer; if this
                // call throws, that empty dictionary stays in place, so lookups return empty text.
                _resourceDictionary = LocalizationUtilities.GetLocalizedResources(localeCulture);
            }
            catch (Exception e)
            {
                _logger.Error($"Try to create localized resource dictionary for {localeCulture} failed.", e);
                // Only GetLocalizedResources passes true, so its own catch can fall back to the
                // default set instead of keeping an empty instance.
                if (throwException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Built once with a null culture and shared by every caller that passes null or whose
        /// locale fails to load, so AddResource on it affects all of them.
        /// </summary>
        private static readonly  LocalizedResources _defaultEnglishLocalizedResources = new LocalizedResources();

        /// <summary>
        /// Locale name that current localized resources belong to.
        /// </summary>
        public string LocaleName => _localeName ?? "Default";

        /// <summary>
        /// True if the localized resources is for defined <paramref name="cultureInfo"/>.
        /// </summary>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public bool IsResourcesOf(CultureInfo cultureInfo)
        {
            return _localeName == cultureInfo?.Name;
        }

        private string _localeName;

        /// <summary>
        /// Get a localized string resource by using key.
        /// Returns empty string if key is not found.
        /// </summary>
        /// <param name="key"></param>
        public string this[string key] => _resourceDictionary.ContainsKey(key) ? _resourceDictionary[key] : string.Empty;

        /// <summary>
        /// Just a helper to call using static.
        /// </summary>
        /// <returns></returns>
        public static LocalizedResources GetLocalizedResources(CultureInfo localeCulture = null)
        {
            try
            {
                // Each non-null culture gets a fresh instance; nothing is cached per locale.
                return localeCulture is null ? _defaultEnglishLocalizedResources : new  LocalizedResources(localeCulture, true);
            }
            catch (Exception e)
            {
                // localeCulture is known to be non-null here, because the null case returns the
                // shared instance without constructing anything.
                _logger.Error($"Try to get localized resource for {localeCulture.DisplayName} but failed.", e);
                return _defaultEnglishLocalizedResources;
            }
        }

        /// <summary>
        /// Adds a string resource with defined key.
        /// It will override existing value with same key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="resource"></param>
        public void AddResource(string key, string resource)
        {
            // Both key and value must pass the id check before the dictionary is touched, so a
            // rejected call leaves it unchanged.
            key.EnsureValidId(nameof(key));
            resource.EnsureValidId(nameof(resource));

            _resourceDictionary[key] = resource;
        }
    }
}
