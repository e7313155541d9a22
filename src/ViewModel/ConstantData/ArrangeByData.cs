/*
 * Holds fixed arrange-by tables: the choice lists offered in different browsing contexts, the
 * default arrange-by for each smart folder, and which smart folders have arranging switched off.
 * The tables are instance fields, so each ArrangeByData object has its own copies. Each property
 * returns that stored list or dictionary itself, so a caller's change is seen by every later
 * reader of the same instance.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class ArrangeByData : IArrangeByData
    {
        /// <summary>
        /// Full set of main choices, including ByOwner, Reserved and None.
        /// </summary>
        private List<ArrangeBy> _defaultArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByEnvironment,
            ArrangeBy.ByProject,
            ArrangeBy.ByKind,
            ArrangeBy.ByDateModified,
            ArrangeBy.ByDateCreated,
            ArrangeBy.ByOwner,
            ArrangeBy.Reserved,
            ArrangeBy.None
        };
      
        /// <summary>
        /// Same as the default list but without ByOwner.
        /// </summary>
        private List<ArrangeBy> _folderModeArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByEnvironment,
            ArrangeBy.ByProject,
            ArrangeBy.ByKind,
            ArrangeBy.ByDateModified,
            ArrangeBy.ByDateCreated,
            ArrangeBy.Reserved,
            ArrangeBy.None
        };

        /// <summary>
        /// Environments can only be arranged by environment type.
        /// </summary>
        private List<ArrangeBy> _environmentsArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByEnvironmentType
        };

        /// <summary>
        /// Same as the default list but without ByProject.
        /// </summary>
        private List<ArrangeBy> _applicationsArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByEnvironment,
            ArrangeBy.ByKind,
            ArrangeBy.ByDateModified,
            ArrangeBy.ByDateCreated,
            ArrangeBy.ByOwner,
            ArrangeBy.Reserved,
            ArrangeBy.None
        };

        /// <summary>
        /// Only the two date choices plus Reserved and None.
        /// </summary>
        private List<ArrangeBy> _localFilesArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByDateModified,
            ArrangeBy.ByDateCreated,
            ArrangeBy.Reserved,
            ArrangeBy.None
        };

        /// <summary>
        /// Only environment and owner, plus Reserved and None.
        /// </summary>
        private List<ArrangeBy> _myLibraryArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.ByEnvironment,
            ArrangeBy.ByOwner,
            ArrangeBy.Reserved,
            ArrangeBy.None
        };

        /// <summary>
        /// Single entry for views where arranging has no meaning.
        /// </summary>
        private List<ArrangeBy> _notApplicableArrangeByList = new List<ArrangeBy>
        {
            ArrangeBy.NotApplicable
        };

        /// <summary>
        /// Document folders, My Library, Scripts and Reserved start arranged by environment,
        /// Environments by environment type, and the management and resource folders get
        /// NotApplicable. Folders left out, such as Applications and Community, have no entry, and
        /// the dictionary indexer throws KeyNotFoundException for a missing key.
        /// </summary>
        private Dictionary<SmartFolder, ArrangeBy> _defaultArrangeByValueDictionary =
            new Dictionary<SmartFolder, ArrangeBy>
            {
                // Special Folders | Hierarchical (Tree)

                // Manage
                {SmartFolder.Environments, ArrangeBy.ByEnvironmentType},
                // Document Objects
                {SmartFolder.Dossiers, ArrangeBy.ByEnvironment},
                {SmartFolder.Documents, ArrangeBy.ByEnvironment},
                {SmartFolder.Reports, ArrangeBy.ByEnvironment},
                {SmartFolder.Datasets, ArrangeBy.ByEnvironment},
                {SmartFolder.DataPrep, ArrangeBy.ByEnvironment},
                {SmartFolder.HyperCards, ArrangeBy.ByEnvironment},
                {SmartFolder.Reserved, ArrangeBy.ByEnvironment},
                // My Library
                {SmartFolder.MyLibrary, ArrangeBy.ByEnvironment},
                {SmartFolder.UserManagement, ArrangeBy.NotApplicable},

                // Resources
                {SmartFolder.GettingStarted, ArrangeBy.NotApplicable},

                // Limited functionality
                {SmartFolder.Topology, ArrangeBy.NotApplicable},
                {SmartFolder.Certificates, ArrangeBy.NotApplicable},
                {SmartFolder.License, ArrangeBy.NotApplicable},
                {SmartFolder.PluginContent, ArrangeBy.NotApplicable},
                {SmartFolder.Scripts, ArrangeBy.ByEnvironment}
            };

	    /// <summary>
	    /// Only disabled folders are listed, each mapped to false. They are the folders whose
	    /// default is NotApplicable, plus Environments, whose list offers a single choice. Unlisted
	    /// folders have no entry.
	    /// </summary>
	    private Dictionary<SmartFolder, bool> _isEnabled =
	        new Dictionary<SmartFolder, bool>
	        {
	            // Special Folders | Hierarchical (Tree)
	            {SmartFolder.Environments, false},

	            {SmartFolder.UserManagement, false},

	            {SmartFolder.GettingStarted, false},
	            
	            {SmartFolder.Topology, false},
	            {SmartFolder.Certificates, false},
	            {SmartFolder.License, false},

	            {SmartFolder.PluginContent, false}
	        };

        public List<ArrangeBy> DefaultArrangeByList
        {
            get { return _defaultArrangeByList; }
        }

        public List<ArrangeBy> FolderModeArrangeByList
        {
            get { return _folderModeArrangeByList; }
        }

        public List<ArrangeBy> EnvironmentsArrangeByList
        {
            get { return _environmentsArrangeByList; }
        }

        public List<ArrangeBy> ApplicationsArrangeByList
        {
            get { return _applicationsArrangeByList; }
        }

        public List<ArrangeBy> LocalFilesArrangeByList
        {
            get { return _localFilesArrangeByList; }
        }

        public List<ArrangeBy> MyLibraryArrangeByList
        {
            get { return _myLibraryArrangeByList; }
        }

        public Dictionary<SmartFolder, ArrangeBy> DefaultArrangeByValueDictionary
        {
            get { return _defaultArrangeByValueDictionary; }
        }

		public Dictionary<SmartFolder, bool> IsEnabledDictionary
	    {
		    get { return _isEnabled; }
	    }

        public List<ArrangeBy> NotApplicableArrangeByList
        {
            get { return _notApplicableArrangeByList; }
        }
    }
}
