/*
 * Message categories; Default is zero, and OpenExternalApplicationQuery is the only other.
 */
namespace Workstation.ViewModel.Enums
{
    public enum MessageCategory
    {
        Default,

        OpenExternalApplicationQuery
    }
}
