/*
 * Supplies the save file dialog's default object display predicate.
 */
using System;
using Workstation.Model.Domain;

namespace Workstation.ViewModel.Interfaces
{
    public interface IDefaultSaveFileDialogStatusData
    {
        Predicate<IWorkstationObject> CanBeDisplayedPredicate { get; }
    }
}
