/*
 * Base contract for items in the workstation tree: subtype, created and modified dates, owner, the
 * owning IWorkstationProject and a ClientObjectType classifying the item.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
namespace Workstation.Model.Domain
{
    public interface IWorkstationObject : ISortableObject
    {
        ObjectSubtype Subtype { get; }

        DateTime DateModified { get; }

        DateTime DateCreated { get; }

        IOwner Owner { get; }

        IWorkstationProject Project { get; }

        ClientObjectType WorkstationObjectType { get; }
    }
}
