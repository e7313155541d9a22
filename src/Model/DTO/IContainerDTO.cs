/*
 * Minimal DTO contract for a container: a read-only display name and identifier.
 */
namespace Workstation.Model.DTO
{
    public interface IContainerDTO : IDTO
    {
        string Name { get; }

        string Id { get; }
    }
}
