// Stand-in for CefSharp (the Chromium embedding library), written from the program's callers:
// start-up and shutdown of the browser engine and its settings.
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// The settings passed to the last Initialize call.
        /// </summary>
        public static CefSettings Settings { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            Settings = settings;
            IsInitialized = true;
            return true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }

        public static void EnableHighDPISupport()
        {
            // The stand-in draws nothing itself, so there is no DPI awareness to switch on.
        }
    }

    public class CefSettings
    {
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public List<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();
        public string Locale { get; set; }
        public string AcceptLanguageList { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public int RemoteDebuggingPort { get; set; }
        public int UncaughtExceptionStackSize { get; set; }

        public void RegisterScheme(CefCustomScheme scheme)
        {
            CefCustomSchemes.Add(scheme);
        }
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public string DomainName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; }
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }
}
