/*
 * Node in a topology tree: it reports a TopologyObjectStatus, links upward through
 * ParentDataObject, and carries its ConsulProject and a display name.
 */
using Workstation.Model.Domain.Consul;
using Workstation.Model.Enums;
namespace Workstation.Model.Domain
{
    public interface ITopologyObject : ISortableObject
    {
        TopologyObjectStatus Status { get; }

        ITopologyObject ParentDataObject { get; }
        
        ConsulProject ConsulProject { get; }

        string DisplayName { get; }
    }
}
