/*
 * Smart folder list view model: Initialize picks the starting folder, BrowseObjectList holds the
 * items, SelectedViewObject the current one, and a menu item view model is attached.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel
{
    public interface ISmartFolderCtrlViewModel : IWorkstationViewModelBase
    {
        /// <summary>
        /// The optional parameters default to not connected and FileDialogType.Default.
        /// </summary>
        void Initialize(SmartFolder initialSmartFolder, 
            bool hasConnected = false,
            FileDialogType fileDialogType = FileDialogType.Default);

        WidgetCollectionDataItem<SmartFolder> SelectedViewObject { get; set; }

        List<WidgetCollectionDataItem<SmartFolder>> BrowseObjectList { get;}

        IApplicationMenuItemViewModel MenuItemViewModel { get; set; }
    }
}
