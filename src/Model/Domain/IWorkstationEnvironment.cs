/*
 * Environment node with a read-only ConnectionStatus and a settable LastConnectionDate; the
 * assembly attribute here marks the whole assembly as not CLS-compliant.
 */
using System;
using Workstation.Model.Enums;
[assembly: CLSCompliant(false)]
namespace Workstation.Model.Domain
{
    public interface IWorkstationEnvironment : IWorkstationObject, ISortableObject
    {
        ConnectionStatus Status { get; }

        DateTime LastConnectionDate { get; set; }
    }
}
