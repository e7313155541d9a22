/*
 * Declares one call that builds SmartFolder widget collection items for a selected folder, with an
 * optional dialog type and view model.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Ioc;
using Workstation.Model.Enums;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Services
{
    public interface ISmartFolderService
    {
        List<WidgetCollectionDataItem<SmartFolder>> GetData(SmartFolder selectedItem, FileDialogType fileDialogType = FileDialogType.Default, ISmartFolderCtrlViewModel smartFolderCtrlViewModel = null);
    }
}
