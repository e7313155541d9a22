/*
 * Read-only external link strings: getting started, community, help base, help topic and help URL,
 * privacy policy, dossier help, R download, usage details and diagnostics info.
 */
namespace Workstation.ViewModel.Interfaces
{
    public interface IExternalUrlData
    {
        string GettingStartedUrl { get; }

        string CommunityUrl { get; }

        string HelpBaseUrl { get; }

        string HelpBaseTopic { get; }

        string HelpUrl { get; }

        string PrivacyPolicyUrl { get; }

        string DossierHelpUrl { get; }

        string DownloadRUrl { get; }

        string ObjectUsageDetailsUrl { get; }

        string SendDiagnosticsLearnMoreUrl { get; }
    }
}
