/*
 * Topology states; after Default (0) implicit values run from Passing 1 to Unknown 6.
 */
namespace Workstation.Model.Enums
{
    public enum TopologyObjectStatus
    {
        Default = 0,
        Passing,
        Starting,
        Warning,
        Stopping,
        Critical,
        Unknown
    }
}
