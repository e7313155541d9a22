/*
 * Holds the cultures the workstation uses for display, messages, metadata, numbers and warehouse
 * data. Display, messages, metadata and warehouse data all follow the UI culture and are reset
 * together whenever it changes. Numbers follow the settings culture instead. The installed,
 * current UI and current settings cultures are read from the running thread and OS when the
 * instance is created, and en-US is kept as a fixed fallback.
 */
using Common.Logging;
using System.Globalization;

namespace Workstation.ViewModel.Services
{
    public class GlobalizationService : IGlobalizationService
    {
        private CultureInfo _installedOSLocale = CultureInfo.InstalledUICulture;
        private CultureInfo _currentUILocale = CultureInfo.CurrentUICulture;
        private CultureInfo _currentSettingsLocale = CultureInfo.CurrentCulture;
        private CultureInfo _defaultUSLocale = new CultureInfo("en-US");
        /// <summary>
        /// The next four fields are set only by UpdateLocales, so they always hold the same
        /// culture.
        /// </summary>
        private CultureInfo _displayLocale;
        private CultureInfo _messagesLocaleLocale;
        private CultureInfo _metadataLocale;
        private CultureInfo _numberLocale;
        private CultureInfo _warehouseDataLocale;
        /// <summary>
        /// This field is static but is reassigned by every constructor call, so all instances share
        /// the logger of the latest one.
        /// </summary>
        private static ILog _logger;

        public GlobalizationService()
        {
            // The logger must exist before UpdateLocales runs, because that method writes a debug
            // entry.
            _logger = LogManager.GetLogger(this.GetType().FullName);
            UpdateLocales(CurrentUILocale);
            _numberLocale = _currentSettingsLocale;
        }

        public CultureInfo InstalledOSLocale => _installedOSLocale;

        public CultureInfo CurrentUILocale
        {
            get
            {
                return _currentUILocale;
            }
            set
            {
                // Null is ignored. CultureInfo does not overload !=, so this is a reference check,
                // and a distinct instance of the same culture still triggers an update.
                if (value != null && value != _currentUILocale)
                {
                    _currentUILocale = value;
                    UpdateLocales(value);
                }
            }
        }

        public CultureInfo CurrentSettingsLocale
        {
            get
            {
                return _currentSettingsLocale;
            }
            set
            {
                if (value != null && value != _currentSettingsLocale)
                {
                    _currentSettingsLocale = value;
                    // The number culture moves only with the settings culture and is never changed
                    // by UI culture updates.
                    _numberLocale = value;
                }
            }
        }

        public CultureInfo DefaultUSLocale => _defaultUSLocale;
        
        public CultureInfo DisplayLocale => _displayLocale;

        public CultureInfo MessagesLocale => _messagesLocaleLocale;

        public CultureInfo MetadataLocale => _metadataLocale;

        public CultureInfo NumberLocale => _numberLocale;

        public CultureInfo WarehouseDataLocale => _warehouseDataLocale;

        private void UpdateLocales(CultureInfo currentUI)
        {
            _displayLocale = currentUI;
            _messagesLocaleLocale = currentUI;
            _metadataLocale = currentUI;
            _warehouseDataLocale = currentUI;
            // The message records the new culture's two-letter language code and LCID, for example
            // "en" and 1033 for en-US.
            _logger.Debug($"Locale Changed to {currentUI.TwoLetterISOLanguageName} LCID {currentUI.LCID} ");
        }
    }
}
