/*
 * Two enums: progress states of a certificate check, and the outcome categories Expired,
 * SoonToExpire and NotFound.
 */
namespace Workstation.ViewModel.Enums
{
    public enum CertificateDiscoveryState
    {
        Found,

        Refreshing,

        Error,

        NonSecure,

        NotReachable,

        NotApplicable,

        Secure
    }

    public enum CertificateStatus
    {
        Expired,

        SoonToExpire,

        NotFound
    }
}
