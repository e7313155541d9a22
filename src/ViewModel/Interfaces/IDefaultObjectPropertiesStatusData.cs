/*
 * Supplies a default display-filter predicate over IWorkstationObject for object properties
 * status.
 */
using System;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.Interfaces
{
    public interface IDefaultObjectPropertiesStatusData
    {
        Predicate<IWorkstationObject> CanBeDisplayedPredicate { get; }
    }
}
