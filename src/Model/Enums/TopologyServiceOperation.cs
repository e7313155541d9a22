/*
 * Topology service operations: Start 0 and Stop 1, unlike ServiceAction, where Start is 1.
 */
namespace Workstation.Model.Enums
{
    public enum TopologyServiceOperation
    {
        Start = 0,
        Stop = 1
    }
}
