/*
 * Defines the fixed smart-folder entries shown in the browse pane and in three object-picker
 * dialogs, with each entry pairing a folder with the group name it appears under. The dialog lists
 * shrink step by step, from four document folders to three to two. Separators use the Reserved
 * folder, one for each of three groups. The lists are instance fields and each property returns
 * the stored list itself, so one instance's entries are shared by everyone reading it.
 */
using System.Collections.Generic;
using Workstation.Utils;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class SmartFolderData : ISmartFolderData
    {
        /// <summary>
        /// Applications sits next to My Library in the list but carries the Documents group name.
        /// Community and Getting Started make up the Resources group.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _defaultBrowseObjects =
            new List<WidgetCollectionDataItem<SmartFolder>>()
            {
                //My Library
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MY_LIBRARY, DataItem = SmartFolder.MyLibrary},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Applications},

                //Documents
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Dossiers},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Documents},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.HyperCards},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Reports},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Datasets},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.DataPrep},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Scripts},

                //Manage
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MANAGE, DataItem = SmartFolder.Environments},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MANAGE, DataItem = SmartFolder.Topology},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MANAGE, DataItem = SmartFolder.Certificates},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MANAGE, DataItem = SmartFolder.License},
                new WidgetCollectionDataItem<SmartFolder>()
                {
                    GroupName = Constants.MANAGE,
                    DataItem = SmartFolder.UserManagement
                },
                //Resources
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.RESOURCES, DataItem = SmartFolder.GettingStarted},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.RESOURCES, DataItem = SmartFolder.Community},
            };

        /// <summary>
        /// Applications, Dossiers, Reports and Datasets, all in the Documents group.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _insertObjectDialogObjects =
        new List<WidgetCollectionDataItem<SmartFolder>>()
        {
            //Documents
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Applications},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Dossiers},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Reports},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Datasets},
            };

        /// <summary>
        /// The insert-object set without Dossiers.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _insertDatasetDialogObjects =
        new List<WidgetCollectionDataItem<SmartFolder>>()
        {
            //Documents
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Applications},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Reports},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Datasets},
            };

        /// <summary>
        /// Narrowest set, holding only Applications and Datasets.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _selectDatasetDialogObjects =
        new List<WidgetCollectionDataItem<SmartFolder>>()
        {
            //Documents
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Applications},
            new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Datasets},
            };

        /// <summary>
        /// One Reserved entry each for My Library, Documents and Manage; the Resources group has
        /// none.
        /// </summary>
        private List<WidgetCollectionDataItem<SmartFolder>> _defaultBrowseSeparators =
            new List<WidgetCollectionDataItem<SmartFolder>>()
            {
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MY_LIBRARY, DataItem = SmartFolder.Reserved},
                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.DOCUMENTS, DataItem = SmartFolder.Reserved},

                new WidgetCollectionDataItem<SmartFolder>() {GroupName = Constants.MANAGE, DataItem = SmartFolder.Reserved},
            };

        /// <summary>
        /// WidgetCollectionDataItem is a class, so the items are shared objects, and changing one,
        /// such as its GroupName, changes it for every later reader of this instance.
        /// </summary>
        public List<WidgetCollectionDataItem<SmartFolder>> DefaultBrowseObjects
        {
            get { return _defaultBrowseObjects; }
        }

        public List<WidgetCollectionDataItem<SmartFolder>> InsertObjectDialogObjects
        {
            get { return _insertObjectDialogObjects; }
        }

        public List<WidgetCollectionDataItem<SmartFolder>> InsertDatasetDialogObjects
        {
            get { return _insertDatasetDialogObjects; }
        }

        public List<WidgetCollectionDataItem<SmartFolder>> SelectDatasetDialogObjects
        {
            get { return _selectDatasetDialogObjects; }
        }

        public List<WidgetCollectionDataItem<SmartFolder>> DefaultBrowseSeparators
        {
            get { return _defaultBrowseSeparators; }
        }

    }
}
