using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Interfaces
{
    /// <summary>
    /// Sort choices per window or panel; which list a view uses depends on where it is shown.
    /// </summary>
    public interface ISortByData
    {
        List<SortBy> ApplicationSortByList { get; } // return a specific of SortBy for the application window
        List<SortBy> DefaultSortByList { get; }   // return a specific of SortBy for the default case (My Data, Browse window, Insert object dialog)
        /// <summary>
        /// Default sort order for each smart folder; a folder that is not a key has no default
        /// here.
        /// </summary>
        Dictionary<SmartFolder, SortByOrder> DefaultSortByValueDictionary { get; }
        List<SortBy> EnvironmentSortByList { get; } // return a specific of SortBy for the environments panel
        /// <summary>
        /// Says whether sorting is enabled for each smart folder.
        /// </summary>
        Dictionary<SmartFolder, bool> IsEnabledDictionary { get; }
        List<SortBy> LocalFilesSortByList { get; }
        List<SortBy> MyLibrarySortByList { get; }
        List<SortBy> CertificatesSortByList { get; }
        List<SortBy> NotApplicableSortByList { get; } // return a specific of SortBy for the My Options folder  
    }
}
