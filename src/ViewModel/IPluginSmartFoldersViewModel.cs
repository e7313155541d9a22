/*
 * View model for plugin smart folders, initialized with the available smart folder items.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    public interface IPluginSmartFoldersViewModel : IWorkstationViewModelBase
    {
        void Initialize(IEnumerable<WidgetCollectionDataItem<SmartFolder>> availableSmartFolders);
    }
}
