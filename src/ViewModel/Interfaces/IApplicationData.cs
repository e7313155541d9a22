/*
 * Read-only description of an application: its name and ClientApplicationType.
 */
using Workstation.Model.Enums;

namespace Workstation.ViewModel.Interfaces
{
    public interface IApplicationData
    {
        ClientApplicationType ApplicationType { get; }

        string Name { get; }
    }
}
