/*
 * Container backed by a server DTO, which it exposes read-only as ContainerDTO.
 */
using Workstation.Model.DTO;
namespace Workstation.Model.Domain.RestServer
{
    public interface IRestContainer : IWorkstationContainer, IWorkstationObject, ISortableObject
    {
        IContainerDTO ContainerDTO { get; }
    }
}
