/*
 * Progress of sending diagnostics: ready, in progress, sent.
 */
namespace Workstation.ViewModel.Enums
{
    public enum SendDiagnosticsStatus
    {
        ReadyToSend,

        Sending,

        Sent
    }
}
