/*
 * Support states, with Supported, not Unknown, as the zero default.
 */
namespace Workstation.ViewModel.Enums
{
    public enum HyperOfficeSupportStatus
    {
        Supported,

        Unknown,

        NotInstalled,

        NotHttps,

        NotApplicable
    }
}
