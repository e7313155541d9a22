/*
 * Read-only tables of arrange-by choices: lists for each browsing context, the default ArrangeBy
 * for each SmartFolder, and an enabled flag for each SmartFolder.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Interfaces
{
    public interface IArrangeByData
    {
        List<ArrangeBy> ApplicationsArrangeByList { get; }

        List<ArrangeBy> DefaultArrangeByList { get; } 

        /// <summary>
        /// Keyed by SmartFolder; for a folder missing from the dictionary, a plain indexer lookup
        /// throws KeyNotFoundException.
        /// </summary>
        Dictionary<SmartFolder, ArrangeBy> DefaultArrangeByValueDictionary { get; }

        List<ArrangeBy> EnvironmentsArrangeByList { get; }

        List<ArrangeBy> FolderModeArrangeByList { get; }

        Dictionary<SmartFolder, bool> IsEnabledDictionary { get; }

        List<ArrangeBy> LocalFilesArrangeByList { get; }

        List<ArrangeBy> MyLibraryArrangeByList { get; }

        List<ArrangeBy> NotApplicableArrangeByList { get; }
    }
}
