/*
 * A project is a container that also points back to its IWorkstationEnvironment.
 */
namespace Workstation.Model.Domain
{
    public interface IWorkstationProject : IWorkstationContainer, IWorkstationObject, ISortableObject
    {
        IWorkstationEnvironment Environment { get; }
    }
}
