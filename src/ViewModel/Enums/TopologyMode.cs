/*
 * Topology view by machines (0) or services (1); Reserved follows as 2.
 */
namespace Workstation.ViewModel.Enums
{
    public enum TopologyMode
    {
        Machines = 0,
        Services = 1,
        Reserved
    }
}
