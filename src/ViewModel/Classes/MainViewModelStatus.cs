/*
 * Holds the main view's browsing state: view style, arrangement, sort, search, the smart folder
 * and the parent node being browsed. Instances come from built-in defaults, from a copy of another
 * status, or from a supplied default set. Equals and GetHashCode use only the display and browsing
 * fields, so two statuses with the same fields compare equal even when their connection flag or
 * extra parameters differ.
 */
using System.Collections.Generic;
using Workstation.ViewModel.Enums;
using Workstation.Model.Domain;
using Workstation.ViewModel.Interfaces;
using Workstation.Model.Enums;

namespace Workstation.ViewModel.Classes
{
    public class MainViewModelStatus
    {
        #region Constructor

        public MainViewModelStatus()
        {
            ViewStyle = ViewStyle.AsIcons;
            ArrangeBy = ArrangeBy.ByEnvironmentType;
            SortBy = SortBy.None;
            IsAscending = true;
            SearchBy = new KeyValuePair<string, SearchOptions>(string.Empty, SearchOptions.Default);
            BrowseObjectKey = SmartFolder.Reserved;
            ParentBrowsingNode = null;
            AdditionalInfo = new AdditionalParameters();
        }

        /// <summary>
        /// AdditionalInfo is assigned by reference, so the copy and the source share one
        /// AdditionalParameters instance. WindowContext is not copied and stays null.
        /// </summary>
        public MainViewModelStatus(MainViewModelStatus currentUIStatus)
        {
            ViewStyle = currentUIStatus.ViewStyle;
            ArrangeBy = currentUIStatus.ArrangeBy;
            SortBy = currentUIStatus.SortBy;
            IsAscending = currentUIStatus.IsAscending;
            SearchBy = currentUIStatus.SearchBy;
            BrowseObjectKey = currentUIStatus.BrowseObjectKey;
            ParentBrowsingNode = currentUIStatus.ParentBrowsingNode;
            HasConnected = currentUIStatus.HasConnected;
            AdditionalInfo = currentUIStatus.AdditionalInfo;
        }

        /// <summary>
        /// Unlike the copy constructor, the search and AdditionalInfo start fresh, and HasConnected
        /// stays false.
        /// </summary>
        public MainViewModelStatus(IDefaultMainViewModelStatusData defaultStatus)
        {
            ViewStyle = defaultStatus.ViewStyle;
            ArrangeBy = defaultStatus.ArrangeBy;
            SortBy = defaultStatus.SortBy;
            IsAscending = defaultStatus.IsAscending;
            BrowseObjectKey = defaultStatus.BrowseObjectKey;
            ParentBrowsingNode = defaultStatus.ParentBrowsingNode;
            SearchBy = new KeyValuePair<string, SearchOptions>(string.Empty, SearchOptions.Default);
            AdditionalInfo = new AdditionalParameters();
        }

        #endregion

        #region Methods

        /// <summary>
        /// HasConnected, WindowContext and AdditionalInfo take no part in equality. A null or
        /// non-status argument is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var status = obj as MainViewModelStatus;
            if (status == null)
                return false;

            if (this.ViewStyle != status.ViewStyle ||
                this.ArrangeBy != status.ArrangeBy ||
                this.SortBy != status.SortBy ||
                this.IsAscending != status.IsAscending ||
                this.BrowseObjectKey != status.BrowseObjectKey)
                return false;

            if (this.SearchBy.Key != status.SearchBy.Key ||
                this.SearchBy.Value != status.SearchBy.Value)
                return false;

            // Parent nodes are compared by reference with ==, not Equals. When exactly one of them
            // is null, the statuses differ.
            if (this.ParentBrowsingNode != null && status.ParentBrowsingNode != null)
                //We only check if it refers the same object.
                return this.ParentBrowsingNode == status.ParentBrowsingNode;
            else if (this.ParentBrowsingNode != status.ParentBrowsingNode)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each field is XORed in and the running value is shifted left one bit, so field order
            // matters. Reserved folder, null search key and null parent each contribute 1. If
            // ViewStyle and ArrangeBy both cast to 0, the first step gives (2 ^ 0) << 1 ^ 0 = 4.
            // SearchBy.Value is left out, which still keeps equal statuses hashing alike.
            return ((((((2 ^ (int)this.ViewStyle) << 1 ^
                (int)this.ArrangeBy) << 1 ^
                (int)this.SortBy) << 1 ^
                (this.IsAscending ? 1 : 2)) << 1 ^
                (this.BrowseObjectKey != SmartFolder.Reserved ? this.BrowseObjectKey.GetHashCode() : 1)) << 1 ^
                (this.SearchBy.Key != null ? this.SearchBy.Key.GetHashCode() : 1)) << 1 ^
                (this.ParentBrowsingNode != null ? this.ParentBrowsingNode.GetHashCode() : 1);
        }

        #endregion

        #region Properties

        public ViewStyle ViewStyle { get; set; }
        public ArrangeBy ArrangeBy { get; set; }
        public SortBy SortBy { get; set; }
        public bool IsAscending { get; set; }
        public KeyValuePair<string, SearchOptions> SearchBy { get; set; }
        public SmartFolder BrowseObjectKey { get; set; }
        public IWorkstationContainer ParentBrowsingNode { get; set; }
        public bool HasConnected { get; set; }
        public OperationAuthorization WindowContext { get; set; }

        public AdditionalParameters AdditionalInfo { get; set; }

        #endregion
    }
}
