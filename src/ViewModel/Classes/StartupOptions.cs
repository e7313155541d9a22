/*
 * Turns command-line arguments into startup settings: a locale, a remote debug port and test URL
 * for the cef sub-process, a file to open, and whether to stop after showing help. GetOptions
 * first parses the arguments with a Mono.Options set and then resolves the locale id into a
 * culture. Parse errors and unknown locales are logged as warnings rather than thrown. Outside
 * developer mode, only the file location and terminate flag survive.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Logging;
using Mono.Options;
using Workstation.i18N;
using Workstation.Utils;

namespace Workstation.ViewModel.Classes
{
    public class StartupOptions
    {
        private static ILog _logger = LogManager.GetLogger(typeof(StartupOptions).FullName);

        public int? RemoteDebugPort { get; set; }

        public CultureInfo Locale { get; set; }

        public string TestUrl { get; set; }

        public string FileLocation { get; set; }

        public bool ShouldTerminate { get; set; }

        public static StartupOptions GetOptions(string[] args, bool isDeveloperMode = false)
        {
            var options = new StartupOptions();

            _logger.Debug(m => m("Application executed with the following settings {0}", string.Join(" ", args)));

            // With no arguments, parsing is skipped and every setting keeps its default.
            if (!args.IsEmpty())
            {
                int? localeId = null;

                var isShowHelp = false;
                // Each callback runs as Parse meets its option. The locale is only kept as an id
                // at this stage and becomes a culture after parsing.
                var p = new OptionSet()
                    .Add("l|locale=", "The locale to be used", (string loc) => localeId = GetLocaleId(loc))
                    .Add("p|port=", "Remote debug port for cef sub-process", (int portValue) => options.RemoteDebugPort = portValue)
                    .Add("u|url=", "Test URL for cef sub-process", (string urlValue) => options.TestUrl = urlValue)
                    .Add("h|help", "show help message and exit", (string v) => isShowHelp = v != null);

                try
                {
                    var extraArguments = p.Parse(args);

                    // Help does not stop the rest from being parsed; the caller must check
                    // ShouldTerminate.
                    if (isShowHelp)
                    {
                        ShowHelp(p);
                        options.ShouldTerminate = true;
                    }

                    // Parse returns the arguments no option consumed. The first of them becomes
                    // the file to open, or null when there are none.
                    options.FileLocation = extraArguments.FirstOrDefault();

                    if (localeId != null)
                    {
                        try
                        {
                            options.Locale = new CultureInfo(localeId.Value);
                        }
                        catch (CultureNotFoundException ex)
                        {
                            // An id that names no culture leaves Locale null.
                            var message = $"Invalid locale:{localeId}, defaulting to system locale";
                            _logger.Warn(message, ex);
                            OutputIntoConsole(message);
                        }
                    }
                }
                catch (OptionException ex)
                {
                    // Parsing stops at the failing option. Options handled before it may already
                    // be set, but FileLocation and Locale stay unset.
                    var message = $"Invalid option {ex.OptionName}.";
                    _logger.Warn(message, ex);
                    OutputIntoConsole(message);
                }
            }

            // Developer mode keeps everything, including the debug port, test URL and locale.
            if (isDeveloperMode)
            {
                return options;
            }

            // A fresh object drops the port, test URL and locale, so those switches take effect
            // only in developer mode.
            return new StartupOptions()
            {
                FileLocation = options.FileLocation,
                ShouldTerminate = options.ShouldTerminate
            };
        }

        /// <summary>
        /// A numeric string is returned as the id unchanged. Any other text is resolved to a
        /// culture whose LCID is used, and text that cannot be resolved gives null, which leaves
        /// Locale unset.
        /// </summary>
        private static int? GetLocaleId(string loc)
        {
            var localeId = 0;
            if (int.TryParse(loc, out localeId))
            {
                return localeId;
            }
            var localeInfo = LocalizationUtilities.GetCultureInfo(loc);
            if (localeInfo != null)
            {
                return localeInfo.LCID;
            }
            return null;
        }

        /// <summary>
        /// Writes the text as an Info log entry; the empty default produces a blank entry that
        /// spaces out the help text.
        /// </summary>
        private static void OutputIntoConsole(string information = "")
        {
            _logger.Info(information);
        }

        private static void ShowHelp(OptionSet p)
        {
            OutputIntoConsole("Usage: ");
            OutputIntoConsole();
            OutputIntoConsole("Options:");
            using (var sw = new StringWriter())
            {
                p.WriteOptionDescriptions(sw);
                OutputIntoConsole(sw.ToString());
            }
        }
    }
}
