/*
 * Holds the sort options for each kind of browsed view, each smart folder's starting sort, and
 * which folders have sorting disabled. Each property returns its backing field directly, not a
 * copy. Callers therefore share one mutable list or dictionary per instance, and edits through any
 * getter change what later readers see. Every per-view list ends with Reserved followed by None;
 * the not-applicable list holds only NotApplicable.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class SortByData : ISortByData
    {
        #region Private Fields

        /// <summary>
        /// The general list of ten options. Like every per-view list, it ends with Reserved and
        /// None.
        /// </summary>
        private List<SortBy> _defaultSortByList = new List<SortBy>() { SortBy.ByName, SortBy.Certified, SortBy.ByKind
            , SortBy.ByOwner, SortBy.ByDateModified, SortBy.ByDateCreated, SortBy.ByServer, SortBy.ByProject
            , SortBy.Reserved, SortBy.None};

        /// <summary>
        /// Environments drop the owner, date, server and project options and add connection status
        /// and server status.
        /// </summary>
        private List<SortBy> _environmentSortByList = new List<SortBy>() { SortBy.ByName, SortBy.ByKind, SortBy.ByConnectionStatus, SortBy.ByServerStatus
            , SortBy.Reserved, SortBy.None};

        private List<SortBy> _applicationSortByList = new List<SortBy>() { SortBy.ByName, SortBy.Certified, SortBy.ByKind, SortBy.ByServer
            , SortBy.Reserved, SortBy.None};

        private List<SortBy> _myLibrarySortByList = new List<SortBy>() { SortBy.ByName, SortBy.Certified, SortBy.ByDateShared, SortBy.ByDateModified
            , SortBy.ByDateLastOpened, SortBy.Reserved, SortBy.None};

        private List<SortBy> _localFilesSortByList = new List<SortBy>() { SortBy.ByName, SortBy.ByDateModified, SortBy.ByDateCreated
            , SortBy.Reserved, SortBy.None};

        /// <summary>
        /// Certificates sort by service name, node, port or expiration date; no name or
        /// date-modified option appears.
        /// </summary>
        private List<SortBy> _certificatesSortByList = new List<SortBy>() { SortBy.ByServiceName, SortBy.ByNode, SortBy.ByPort
            , SortBy.ByExpirationDate, SortBy.Reserved, SortBy.None};

        /// <summary>
        /// Contains only NotApplicable, the same value given as the default sort for the five
        /// folders switched off below.
        /// </summary>
        private List<SortBy> _notApplicableSortByList = new List<SortBy>() { SortBy.NotApplicable };

        /// <summary>
        /// Maps each smart folder to a SortByOrder built from a sort field and a flag. Name-sorted
        /// folders pass true, Dossiers start by date modified with false, and Certificates by
        /// expiration date with true. A folder missing from this map makes the Dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<SmartFolder, SortByOrder> _defaultSortByValueDictionary = new Dictionary<SmartFolder, SortByOrder>()
            {
                { SmartFolder.Applications, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Dossiers, new SortByOrder(SortBy.ByDateModified, false) },
                { SmartFolder.Reports, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Documents, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Datasets, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.DataPrep, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.HyperCards, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Folder, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Environments, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.Reserved, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.MyLibrary, new SortByOrder(SortBy.ByName, true) },
                { SmartFolder.UserManagement, new SortByOrder(SortBy.NotApplicable, false) },
                { SmartFolder.GettingStarted, new SortByOrder(SortBy.NotApplicable, false) },
                { SmartFolder.Topology, new SortByOrder(SortBy.NotApplicable, false) },
                { SmartFolder.Certificates, new SortByOrder(SortBy.ByExpirationDate, true) },
                { SmartFolder.License, new SortByOrder(SortBy.NotApplicable, false) },
                { SmartFolder.PluginContent, new SortByOrder(SortBy.NotApplicable, false) },
                { SmartFolder.Scripts, new SortByOrder(SortBy.ByName, true) }
            };

        /// <summary>
        /// Lists only the five folders whose default sort is NotApplicable, each mapped to false.
        /// Other folders are absent rather than mapped to true, so an indexer lookup for them
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<SmartFolder, bool> _isEnabled = new Dictionary<SmartFolder, bool>()
            {
                { SmartFolder.GettingStarted, false },
                { SmartFolder.UserManagement, false },
                { SmartFolder.Topology, false },
                { SmartFolder.License, false },
                { SmartFolder.PluginContent, false }
            };

        #endregion

        #region Public Properties

        public List<SortBy> NotApplicableSortByList => _notApplicableSortByList;

        public List<SortBy> DefaultSortByList => _defaultSortByList;

        public List<SortBy> EnvironmentSortByList => _environmentSortByList;

        public List<SortBy> ApplicationSortByList => _applicationSortByList;

        public List<SortBy> MyLibrarySortByList => _myLibrarySortByList;

        public List<SortBy> CertificatesSortByList => _certificatesSortByList;

        public List<SortBy> LocalFilesSortByList => _localFilesSortByList;

        /// <summary>
        /// Returns the live dictionary, so changing an entry alters the starting sort for every
        /// reader of this instance.
        /// </summary>
        public Dictionary<SmartFolder, SortByOrder> DefaultSortByValueDictionary => _defaultSortByValueDictionary;

        /// <summary>
        /// Exposes the same dictionary as the _isEnabled field; it holds only the five disabled
        /// folders and contains no true entries.
        /// </summary>
        public Dictionary<SmartFolder, bool> IsEnabledDictionary => _isEnabled;

        #endregion
    }
}
