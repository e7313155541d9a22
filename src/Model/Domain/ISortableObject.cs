/*
 * Smallest shared identity contract, Id, UniqueId and Name, extended by the workstation, topology
 * and container interfaces.
 */
namespace Workstation.Model.Domain
{
    public interface ISortableObject
    {
        string Id { get; }
        string UniqueId { get; }
        string Name { get; }
    }
}
