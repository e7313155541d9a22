using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Interface to manage a set custom comparers.
    /// </summary>
    public interface IComparersService
    {
        /// <summary>
        /// Gets a browsing objects comparer. If the back end folder data is sorted by modifying data then same data comparer will be returned. Otherwise (if IsAscending != sortedByModifiedDate)
        /// a new different comparer instance will be returned.
        /// </summary>
        /// <param name="sortValue"></param>
        /// <returns></returns>
        System.Collections.IComparer GetBrowsingObjectsSortComparer<T>(KeyValuePair<SortByOrder, bool> sortValue) where T : ISortableObject;
    }
}
