/*
 * Supplies the object properties view's default display filter, which is null, so no predicate is
 * given.
 */
using System;
using Workstation.ViewModel.Interfaces;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.ConstantData
{
    public class DefaultObjectPropertiesStatusData : IDefaultObjectPropertiesStatusData
    {
        public Predicate<IWorkstationObject> CanBeDisplayedPredicate => null;
    }
}
