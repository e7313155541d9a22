/*
 * Version comparison results: SameVersion 0, then implicit ServerAhead 1 and ServerBehind 2.
 */
namespace Workstation.Model.Enums
{
    public enum ServerVersionStatus
    {
        SameVersion = 0,
        ServerAhead,
        ServerBehind
    }
}
