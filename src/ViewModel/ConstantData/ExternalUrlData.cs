/*
 * Supplies fixed external web addresses as strings. Several are composite-format templates whose
 * {0} and {1} slots are left for callers to fill. The help topic, help index, dossier help and
 * diagnostics addresses are built from HelpBaseUrl on each read.
 */
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class ExternalUrlData : IExternalUrlData
    {
        /// <summary>
        /// {0} and {1} are format placeholders, so the raw string is not a usable address until it
        /// is formatted.
        /// </summary>
        public string GettingStartedUrl => @"https://community.vendor.example/s/learning-center?language={0}&version={1}";

        public string CommunityUrl => @"https://community.vendor.example/s/discussions?language={0}&version={1}";

        public string HelpBaseUrl => @"https://www.vendor.example/producthelp/2020/Workstation/WebHelp/Lang_{0}/";

        /// <summary>
        /// Built from HelpBaseUrl, so the result still contains its unfilled {0} language slot; for
        /// example, HelpUrl reads as the base with "Lang_{0}/index.htm" at the end.
        /// </summary>
        public string HelpBaseTopic => $"{HelpBaseUrl}Content/";

        public string HelpUrl => $"{HelpBaseUrl}index.htm";

        public string PrivacyPolicyUrl => @"https://www.vendor.example/us/legal-folder/privacy-policy";

        public string DossierHelpUrl => $"{HelpBaseUrl}Content/Intro_to_Dossiers.htm";

        public string DownloadRUrl => @"https://www.vendor.example/r";

        public string ObjectUsageDetailsUrl => @"https://analytics.vendor.example/Library/app/9323A4BC11E798C58D3A0080EF85790A/BBF9272E11E7C98D87850080EF75435C/W66312E6729E64288B5D6208C8F1B6E62--K73EFE04311E77C91032E0080EF05B7F4";

        /// <summary>
        /// Goes through HelpBaseTopic, so it ends in "Content/remote_diagnostics.htm" and keeps the
        /// {0} slot as well.
        /// </summary>
        public string SendDiagnosticsLearnMoreUrl => $"{HelpBaseTopic}remote_diagnostics.htm";
    }
}
