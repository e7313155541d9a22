/*
 * Identifier and name of an object's owner, as carried in IMSTRObject.Owner and
 * IWorkstationObject.Owner.
 */
namespace Workstation.Model.DTO
{
    public interface IOwner
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}
