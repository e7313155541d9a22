/*
 * Exposes external web addresses as static properties, each read forwarded to an IExternalUrlData
 * instance that is resolved from the service locator on first use and cached; assigning
 * ExternalUrlData replaces that source.
 */
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.Utils
{
    public static class ExternalUrls
    {
        private static IExternalUrlData _externalUrlData;
        public static IExternalUrlData ExternalUrlData
        {
            get
            {
                // Checked on every read, so assigning null makes the next read resolve from the
                // locator again.
                if (_externalUrlData == null)
                {
                    _externalUrlData = ViewModelLocator.WorkstationServiceLocator.GetInstance<IExternalUrlData>();
                }

                return _externalUrlData;
            }
            set { _externalUrlData = value; }
        }

        /// <summary>
        /// Not cached: each read asks the current data source, so a replaced source takes effect
        /// immediately.
        /// </summary>
        public static string GETTING_STARTED_URL => ExternalUrlData.GettingStartedUrl;

        public static string COMMUNITY_URL => ExternalUrlData.CommunityUrl;

        public static string HELP_BASE_URL => ExternalUrlData.HelpBaseUrl;

        public static string HELP_BASE_TOPIC => ExternalUrlData.HelpBaseTopic;

        public static string HELP_URL => ExternalUrlData.HelpUrl;
        public static string PrivacyPolicyUrl => ExternalUrlData.PrivacyPolicyUrl;
       
        public static string DossierHelpUrl => ExternalUrlData.DossierHelpUrl;

        public static string DOWNLOAD_R_URL => ExternalUrlData.DownloadRUrl;

        public static string OBJECT_USAGE_DETAIL_URL => ExternalUrlData.ObjectUsageDetailsUrl;

        public static string SEND_DIAGNOSTICS_LEARN_MORE_URL => ExternalUrlData.SendDiagnosticsLearnMoreUrl;
    }
}
