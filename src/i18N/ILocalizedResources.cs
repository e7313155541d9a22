using System.Collections.ObjectModel;
using System.Globalization;

namespace Workstation.i18N
{
    /// <summary>
    /// Localized strings for one locale.
    /// </summary>
    public interface ILocalizedResources
    {
        /// <summary>
        /// Access localized resource by key.
        /// </summary>
        /// <param name="key">Resource key.</param>
        /// <returns>Localized resource.</returns>
        string this[string key] { get; }

        /// <summary>
        /// Locale name of the localized resources.
        /// </summary>
        string LocaleName { get; }

        /// <summary>
        /// Returns whether the localized resources belongs to a culture info.
        /// </summary>
        /// <param name="cultureInfo">Culture info</param>
        /// <returns>Whether the localized resources belongs to the culture info: true if yes, false otherwise.</returns>
        bool IsResourcesOf(CultureInfo cultureInfo);

        /// <summary>
        /// The read only dictionary containing all localized resources.
        /// </summary>
        ReadOnlyDictionary<string, string> Resources { get; }

        /// <summary>
        /// Add resource.
        /// </summary>
        /// <param name="key">Key of resource.</param>
        /// <param name="resource">Resource.</param>
        void AddResource(string key, string resource);
    }
}
