/*
 * Builds localized help, dossier help, privacy, getting-started and community URLs and opens help,
 * dossier help, privacy and R download pages in an external browser. Each template is filled with
 * string.Format: help-style templates receive a locale LCID as {0}, while getting-started and
 * community templates receive a language string as {0} and the application version as {1}.
 * FindLocale picks the locale from an explicit culture name or the display locale, matching first
 * by exact LCID, then by two-letter language, and otherwise falling back to the US default.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Workstation.ViewModel.Services;
using Workstation.Utils;

namespace Workstation.ViewModel.Utils
{
    public static class HelpMenuHelper
    {
        private static ILog _logger = LogManager.GetLogger(typeof(HelpMenuHelper).FullName);
        /// <summary>
        /// Fallback LCID used only when the globalization service has no DefaultUSLocale.
        /// </summary>
        private const int DEFAULT_LCID = 1033;

        /// <summary>
        /// List of supported help locales
        /// </summary>
        private static List<CultureInfo> _supportedHelpLocales = new List<CultureInfo>
        {
            new CultureInfo("de-DE"),
            new CultureInfo("en-US"), 
            new CultureInfo("fr-FR"),
            new CultureInfo("it-IT"),
            new CultureInfo("ja-JP"),
            new CultureInfo("ko-KR"),
            new CultureInfo("pt-BR"),
            new CultureInfo("zh-CN"),
            new CultureInfo("es-ES")           
        };

        /// <summary>
        /// Pairs each culture with the language string placed into getting-started and community
        /// URLs; each culture must appear once, because building the dictionary from this list
        /// throws on a duplicate LCID.
        /// </summary>
        private static List<Tuple<CultureInfo, string>> _supportedGettingStartedAndCommunityLocales = new List<Tuple<CultureInfo, string>>
        {
            new Tuple<CultureInfo, string>(new CultureInfo("zh-TW"), "zh_TW"),
            new Tuple<CultureInfo, string>(new CultureInfo("da-DK"),  "da"),
            new Tuple<CultureInfo, string>(new CultureInfo("de-DE"),  "de"),
            new Tuple<CultureInfo, string>(new CultureInfo("en-US"), "en_US"),
            new Tuple<CultureInfo, string>(new CultureInfo("fr-FR"),  "fr"),
            new Tuple<CultureInfo, string>(new CultureInfo("it-IT"), "it"),
            new Tuple<CultureInfo, string>(new CultureInfo("ja-JP"), "ja"),
            new Tuple<CultureInfo, string>(new CultureInfo("ko-KR"),  "ko"),
            new Tuple<CultureInfo, string>(new CultureInfo("nl-NL"), "nl_NL"),
            new Tuple<CultureInfo, string>(new CultureInfo("pl-PL"),  "pl"),
            new Tuple<CultureInfo, string>(new CultureInfo("pt-BR"), "pt_BR"),
            new Tuple<CultureInfo, string>(new CultureInfo("ru-RU"), "ru"),
            new Tuple<CultureInfo, string>(new CultureInfo("zh-CN"), "zh_CN"),
            new Tuple<CultureInfo, string>(new CultureInfo("en-GB"), "en_GB"),
            new Tuple<CultureInfo, string>(new CultureInfo("es-ES"), "es")
        };

        /// <summary>
        /// A lookup table, keyed by LCID, with contents of a Tuple <CultureInfo, languageString>
        /// </summary>
        private static Dictionary<int, Tuple<CultureInfo, string>> _helpLocales = _supportedHelpLocales.ToDictionary(sl => sl.LCID,
                                                                                                                     sl => Tuple.Create(sl, string.Empty));

        /// <summary>
        /// Keyed by the same LCID that FindLocale returns, so callers can look up the language
        /// string, for example de-DE gives "de".
        /// </summary>
        private static Dictionary<int, Tuple<CultureInfo, string>> _gettingStartedAndCommunityLocales = _supportedGettingStartedAndCommunityLocales.ToDictionary(sl => sl.Item1.LCID,
                                                                                                                 sl => sl);


        public static void DisplayOnlineHelp(IOpenExternalWebBrowserService openExternalWebBrowserService, IGlobalizationService globalizationService)
        {
            openExternalWebBrowserService.OpenWebBrowser(ApplyLocaleToGetHelpURL(ExternalUrls.HELP_URL, globalizationService), false, null, null);
        }

        public static void DisplayOnlineDossierHelp(IOpenExternalWebBrowserService openExternalWebBrowserService, IGlobalizationService globalizationService)
        {
            openExternalWebBrowserService.OpenWebBrowser(ApplyLocaleToGetHelpURL(ExternalUrls.DossierHelpUrl, globalizationService), false, null, null);

        }

        public static void DisplayOnlinePrivacyPolicy(IOpenExternalWebBrowserService openExternalWebBrowserService, IGlobalizationService globalizationService)
        {
            openExternalWebBrowserService.OpenWebBrowser(ApplyLocaleToGetHelpURL(ExternalUrls.PrivacyPolicyUrl, globalizationService), false, null, null);

        }

        /// <summary>
        /// Fills {0} with the chosen LCID; a display locale of pt-PT has no exact entry, matches
        /// pt-BR by language, and pt-BR's LCID is formatted into the URL.
        /// </summary>
        public static string ApplyLocaleToGetHelpURL(string url, IGlobalizationService globalizationService, string cultureName = null)
        {
            int language = FindLocale(_helpLocales, globalizationService, cultureName);
            return string.Format(url, language);
        }

        public static string ApplyLocaleToGettingStartedURL(string url, IGlobalizationService globalizationService, string cultureName = null)
        {
            // The version text fills {1} of the template, after the language string in {0}.
            string applicationVersion = ApplicationInfo.ApplicationVersion.ToString();
            int languageKey = FindLocale(_gettingStartedAndCommunityLocales, globalizationService, cultureName);
            return string.Format(url, _gettingStartedAndCommunityLocales[languageKey].Item2, applicationVersion);
        }

        /// <summary>
        /// Same lookup and formatting as ApplyLocaleToGettingStartedURL, applied to the community
        /// URL template.
        /// </summary>
        public static string ApplyLocaleToCommunityURL(string url, IGlobalizationService globalizationService, string cultureName = null)
        {
            string applicationVersion = ApplicationInfo.ApplicationVersion.ToString();
            int languageKey = FindLocale(_gettingStartedAndCommunityLocales, globalizationService, cultureName);
            return string.Format(url, _gettingStartedAndCommunityLocales[languageKey].Item2, applicationVersion);
        }

        /// <summary>
        /// Find the locale in 'languages' that matches the requested culture or globalizationService.DisplayLocale,
        /// exactly or by language. Return the default US locale if no match found.
        /// </summary>
        private static int FindLocale(Dictionary<int, Tuple<CultureInfo, string>> languages, IGlobalizationService globalizationService, string cultureName)
        {
            // US English is the default locale in case a match can't be found.
            int language = globalizationService.DefaultUSLocale?.LCID ?? DEFAULT_LCID;
            // Any failure, such as an unknown culture name making CultureInfo throw, is logged and
            // yields the default LCID instead of propagating.
            try
            {
                var currentLanguage = globalizationService.DisplayLocale;
                // An explicit culture name overrides the display locale; a null or whitespace name
                // keeps the display locale.
                if (!string.IsNullOrWhiteSpace(cultureName))
                {
                    currentLanguage = new CultureInfo(cultureName);
                }
                // Try exact match first.
                if (currentLanguage != null)
                {
                    // An exact LCID hit returns at once; fr-FR, for example, is a key in both
                    // tables.
                    var currentLanguageLCID = currentLanguage.LCID;
                    Tuple<CultureInfo, string> exactMatch = null;
                    if (languages.TryGetValue(currentLanguageLCID, out exactMatch          ))
                    {
                        return currentLanguageLCID;
                    }
                    // Look for approximate match.
                    string twoLetterCountryCode = currentLanguage.TwoLetterISOLanguageName ?? string.Empty;
                    // Takes the first entry sharing the two-letter language, so es-MX matches
                    // es-ES; when several entries share a language, the dictionary's enumeration
                    // order decides which one wins.
                    var foundLanguage = languages.FirstOrDefault(l => l.Value.Item1.TwoLetterISOLanguageName == twoLetterCountryCode);
                    // FirstOrDefault returns a default pair with key 0 when nothing matches, so 0
                    // means no approximate match and the default LCID is used.
                    if (foundLanguage.Key != 0)
                    {
                        return foundLanguage.Key;
                    }
                }
                // Also reached when the display locale is null and no culture name was given.
                return language;
            }
            catch (Exception e)
            {
                _logger.Error(e);
                return language;
            }
        }

        public static void DownloadR(IOpenExternalWebBrowserService openExternalWebBrowserService)
        {
            // Opens the R download address directly, with no locale applied.
            openExternalWebBrowserService.OpenWebBrowser(ExternalUrls.DOWNLOAD_R_URL, false, null, null);
        }
    }
}
