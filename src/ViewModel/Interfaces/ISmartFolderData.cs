/*
 * Holds lists of smart folders, each wrapped in a WidgetCollectionDataItem. There are lists for
 * the default browse view and its separators, and for the insert-object, insert-dataset and
 * select-dataset dialogs. IPluginManager.GetSmartFolders takes an instance as input.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Interfaces
{
    public interface ISmartFolderData
    {
        List<WidgetCollectionDataItem<SmartFolder>> DefaultBrowseObjects { get; } // object selection dialog lists: select the object to display at window
        List<WidgetCollectionDataItem<SmartFolder>> InsertObjectDialogObjects { get; }
        List<WidgetCollectionDataItem<SmartFolder>> InsertDatasetDialogObjects { get; }
        List<WidgetCollectionDataItem<SmartFolder>> SelectDatasetDialogObjects { get; }
        List<WidgetCollectionDataItem<SmartFolder>> DefaultBrowseSeparators { get; }
    }
}
