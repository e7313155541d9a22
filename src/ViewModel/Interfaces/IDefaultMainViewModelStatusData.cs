/*
 * Read-only defaults for a main view status: title, smart folder, parent node, arrangement, sort
 * key and direction, view style, and a predicate filtering which objects are displayed.
 */
using System;
using Workstation.Model.Domain;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Interfaces
{
    public interface IDefaultMainViewModelStatusData
    {
        string Title { get; }

        ArrangeBy ArrangeBy { get; }

        SmartFolder BrowseObjectKey { get; }

        bool IsAscending { get; }

        IWorkstationContainer ParentBrowsingNode { get; }

        SortBy SortBy { get; }

        ViewStyle ViewStyle { get; }

        Predicate<IWorkstationObject> CanBeDisplayedPredicate { get; }
    }
}
