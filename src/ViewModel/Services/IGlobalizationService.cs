using System.Globalization;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Locales used in the app; UI and settings locales can be set, the others are read-only.
    /// </summary>
    public interface IGlobalizationService
    {

        /// <summary>
        /// Gets the system UI locale identifier. 
        /// </summary>
        CultureInfo InstalledOSLocale { get; }

        /// <summary>
        /// Gets the current UI locale identifier. 
        /// </summary>
        CultureInfo CurrentUILocale { get; set; }

        /// <summary>
        /// Gets the current settings locale identifier. 
        /// </summary>
        CultureInfo CurrentSettingsLocale { get; set; }

        /// <summary>
        /// English US Locale
        /// </summary>
        CultureInfo DefaultUSLocale { get; }

        /// <summary>
        /// Gets the metadata locale.
        /// </summary>
        CultureInfo MetadataLocale { get; }

        /// <summary>
        /// Data
        /// </summary>
        CultureInfo WarehouseDataLocale { get; }

        /// <summary>
        /// Gets the display locale.
        /// </summary>
        CultureInfo DisplayLocale { get; }

        /// <summary>
        /// Gets the messages locale.
        /// </summary>
        CultureInfo MessagesLocale { get; }

        /// <summary>
        /// Gets the number locale.
        /// </summary>
        CultureInfo NumberLocale { get; }
    }
}
