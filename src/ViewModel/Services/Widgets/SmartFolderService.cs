/*
 * Picks the smart folder list to show for a file dialog. For the default dialog it asks the plugin
 * manager to build the list from the injected ISmartFolderData and the optional view model. For
 * the insert-object, insert-dataset and select-dataset dialogs it returns the matching list
 * already held by the data object.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.Services.Widgets
{
    public class SmartFolderService : ISmartFolderService
    {

        #region Constructors

        public SmartFolderService(ISmartFolderData dataElements, IPluginManager pluginManager)
        {
            _dataElements = dataElements;
            _pluginManager = pluginManager;
        }

        #endregion

        #region Data

        private ISmartFolderData _dataElements;
        private IPluginManager _pluginManager;
        /// <summary>
        /// Holds the result of the last GetData call and is overwritten on each call.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _smartFolders;

        #endregion

        #region Public methods
        public List<WidgetCollectionDataItem<SmartFolder>> GetData(SmartFolder selectedItem, 
            FileDialogType fileDialogType = FileDialogType.Default, ISmartFolderCtrlViewModel smartFolderCtrlViewModel = null)
        {
            // Reset first, so a FileDialogType not listed below yields null rather than the
            // previous call's list.
            _smartFolders = null;

            switch (fileDialogType)
            {
                case FileDialogType.Default:
                    _smartFolders = _pluginManager.GetSmartFolders(_dataElements, smartFolderCtrlViewModel);
                    break;
                case FileDialogType.InsertObject:
                    _smartFolders = _dataElements.InsertObjectDialogObjects;
                    break;
                case FileDialogType.InsertDataset:
                    _smartFolders = _dataElements.InsertDatasetDialogObjects;
                    break;
                case FileDialogType.SelectDataset:
                    _smartFolders = _dataElements.SelectDatasetDialogObjects;
                    break;
            }

            return _smartFolders;
        }
        #endregion


    }
}
