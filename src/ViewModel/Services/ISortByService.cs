/*
 * Declares sorting for a browsing view: a ListCollectionView for a SmartFolder and parent object,
 * the default SortByOrder for that pair, and whether sorting is enabled for a folder.
 */
using System.ComponentModel;
using System.Windows.Data;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    public interface ISortByService
    {
        /// <summary>
        /// Sort by options.
        /// </summary>        
        ListCollectionView GetData(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingObject, PropertyChangedEventHandler propertyChangedHandler = null);

        SortByOrder GetDefaultSortBy(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode);

        bool IsEnabled(SmartFolder browsingObjectKey);
    }
}
