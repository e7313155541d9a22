/*
 * Supplies the save file dialog's default display filter, which is null, so no predicate is given.
 */
using System;
using Workstation.Model.Domain;
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class DefaultSaveFileDialogStatusData : IDefaultSaveFileDialogStatusData
    {
        public Predicate<IWorkstationObject> CanBeDisplayedPredicate => null;
    }
}
