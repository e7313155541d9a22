/*
 * Backs a sort-by dropdown whose candidate list mixes sort fields with Ascend and Descend entries,
 * so one list sets both the field (SortBy) and the direction (IsAscending). Initialize copies
 * state from a MainViewModelStatus and loads candidates from ISortByService for the current smart
 * folder and parent node. It then registers on Messenger.Default for status messages scoped by
 * WindowId. LoadData switches to the service's default sort when the current field is not an
 * enabled candidate, and announces that switch as transient. User choices arrive through
 * SelectedItem or the item callback and are broadcast as SortBy messages. RefreshCandidateList
 * then marks the field item and the matching direction item as selected.
 */
using GalaSoft.MvvmLight.Command;
namespace Workstation.ViewModel {
    using GalaSoft.MvvmLight.Messaging;
    using Workstation.ViewModel.Classes;
    using Workstation.ViewModel.Enums;
    using Workstation.ViewModel.Interfaces;
    using Workstation.ViewModel.Services;
    using Workstation.ViewModel.Services.Messages;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;

    public class SortByCtrlViewModel : WorkstationViewModelBase, ISortByCtrlViewModel {
        #region Member Variables
        private ISortByService _sortByService;
        private ListCollectionView _candidateList;
        private WidgetCollectionDataItem<SortBy> _selectedItem;
        private SortBy _sortBy;
        private bool _isAscending;
        private SmartFolder _smartFolder;
        private Workstation.Model.Domain.IWorkstationObject _parentBrowsingNode;
        private bool _isEnabled = true;
        private string _controlName = Workstation.Utils.Constants.SORTBY_CONTROL_NAME;
        #endregion Member Variables

        #region Constructor
        public SortByCtrlViewModel(ISortByService service) {
            _sortByService = service;
        }

        public void Initialize(MainViewModelStatus initialStatus) {

            _parentBrowsingNode = initialStatus.ParentBrowsingNode;
            _smartFolder = initialStatus.BrowseObjectKey;
            _sortBy = initialStatus.SortBy;
            _isAscending = initialStatus.IsAscending;
            LoadData();
            // LoadData may have replaced _sortBy with the default, so the selected item and
            // selection flags are derived again from the final value before SelectedItem is
            // announced.
            _selectedItem = FindItem(_sortBy);
            RefreshCandidateList();
            RaisePropertyChanged("SelectedItem");

            // Unregistering first keeps repeated Initialize calls from stacking handlers on the
            // shared default messenger.
            Messenger.Default.Unregister<MainViewModelStatusChangedMsg>(this);
            Messenger.Default.Register<MainViewModelStatusChangedMsg>(this, WindowId, msg => HandleUIChangeMsg(msg));
        }

        private void LoadData() {
            if (_sortByService != null) {
                // HandleSelectionChanged is handed to the service with the folder and node; its
                // body expects the changed candidate item as sender.
                _candidateList = _sortByService.GetData(SmartFolder, ParentBrowsingNode, new PropertyChangedEventHandler(HandleSelectionChanged));
                // The source collection is cast to List<WidgetCollectionDataItem<SortBy>>. The
                // test asks whether any enabled item carries the current field; the direction is
                // not part of it.
                if (!((_candidateList.SourceCollection as List<WidgetCollectionDataItem<SortBy>>).Exists(p => (p.IsEnabled && p.DataItem == _sortBy)))) {
                    // the _sortBy or _isAscending is invalid for the current SmartFolder
                    // send message to update the SortBy & IsAscending & UI
                    SortByOrder validSortBy = _sortByService.GetDefaultSortBy(SmartFolder, ParentBrowsingNode);
                    // A message is sent and the fields are changed only when the default differs
                    // from the current field or direction. If the default equals the current
                    // state, nothing changes even though the field failed the check.
                    if (_sortBy != validSortBy.Sort || _isAscending != validSortBy.IsAscending) {
                        // The message is sent before the fields change, with a null old value, and
                        // is marked transient.
                        Messenger.Default.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, null, validSortBy) { Sender = this, IsTransient = true },
                                WindowId);

                        _sortBy = validSortBy.Sort;
                        _isAscending = validSortBy.IsAscending;
                    }
                }

                _selectedItem = FindItem(_sortBy);
                // IsEnabled always raises PropertyChanged, even when the value is the same.
                IsEnabled = _sortByService.IsEnabled(SmartFolder);
            }
        }

        /// <summary>
        /// If an item becomes selected, the choice goes through the SelectedItem setter, which
        /// sorts out the field and direction. If an item is deselected but still matches the
        /// current state, it is selected again. For example, unchecking Descend while IsAscending
        /// is false cannot clear the active direction.
        /// </summary>
        private void HandleSelectionChanged(object sender, PropertyChangedEventArgs e) {
            WidgetCollectionDataItem<SortBy> changedItem = sender as WidgetCollectionDataItem<SortBy>;
            if (changedItem != null) {
                if (changedItem.IsSelected) {
                    SelectedItem = changedItem;
                } else {
                    if (IsTheSameWithSelected(changedItem.DataItem)) {
                        changedItem.IsSelected = true;
                    }
                }
            }
        }

        private void HandleUIChangeMsg(MainViewModelStatusChangedMsg msg) {
            if (msg == null || msg.Sender == this)
                return;

            switch (msg.ChangedUIElement) {
                case ChangedStatusElement.SortBy:
                    // NewValue is unboxed, so it must be a SortByOrder or the cast throws.
                    var data = (SortByOrder) msg.NewValue;

                    // These are written to fields, so no SortBy or IsAscending notification is
                    // raised; only SelectedItem is announced.
                    _sortBy = data.Sort;
                    _isAscending = data.IsAscending;
                    _selectedItem = FindItem(_sortBy);
                    RefreshCandidateList();
                    RaisePropertyChanged("SelectedItem");
                    break;
                case ChangedStatusElement.SmartFolder:
                    // This assigns the property, not the field, so the setter reloads the
                    // candidates for the new folder.
                    SmartFolder = (SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    ParentBrowsingNode = msg.NewValue as Workstation.Model.Domain.IWorkstationObject;
                    break;
                case ChangedStatusElement.MultipleUI:
                    var newStatus = msg.NewValue as MainViewModelStatus;
                    if (newStatus != null) {
                        _sortBy = newStatus.SortBy;
                        _isAscending = newStatus.IsAscending;
                        _parentBrowsingNode = newStatus.ParentBrowsingNode;
                        // SmartFolder is assigned last, so that the LoadData call in its setter
                        // validates the new field, direction and node together.
                        SmartFolder = newStatus.BrowseObjectKey;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion Constructor

        #region Widget Ctrl Properties
        public ListCollectionView CandidateList {
            // The getter never returns null: an empty view is created on first access, so
            // RefreshCandidateList can iterate before any data is loaded.
            get { return _candidateList ?? (_candidateList = new ListCollectionView(new List<WidgetCollectionDataItem<SortBy>>())); }
            set {
                if (_candidateList == value)
                    return;

                _candidateList = value;
                RaisePropertyChanged("CandidateList");
            }
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Linear scan that returns the first item whose DataItem equals sortBy. It returns null
        /// when nothing has been loaded yet or when nothing matches.
        /// </summary>
        private WidgetCollectionDataItem<SortBy> FindItem(SortBy sortBy) {
            if (_candidateList == null)
                return null;

            foreach (var item in _candidateList) {
                if ((item as WidgetCollectionDataItem<SortBy>).DataItem == sortBy)
                    return item as WidgetCollectionDataItem<SortBy>;
            }

            return null;
        }

        public string ControlName {
            get { return _controlName; }
            set {
                _controlName = value;
                RaisePropertyChanged("ControlName");
            }
        }

        public WidgetCollectionDataItem<SortBy> SelectedItem {
            get { return _selectedItem; }
            set {
                // A null value, or the same item object again, is ignored.
                if (_selectedItem == value || value == null)
                    return;

                // A choice that matches the current state is ignored, for example Ascend while
                // already ascending, or the field that is already sorted on.
                if (IsTheSameWithSelected(value.DataItem)) {
                    return;
                }

                SortBy sortBy2Set = value.DataItem;
                bool isAscend2Set = IsAscending;
                // A direction entry changes only the direction and keeps the field. For example,
                // field X ascending followed by Descend gives X, descending. When the field is
                // None, the direction is stored locally and nothing is broadcast.
                if (sortBy2Set == SortBy.Ascend || sortBy2Set == SortBy.Descend) {
                    isAscend2Set = sortBy2Set == SortBy.Ascend;
                    sortBy2Set = SortBy;
                    if (SortBy == SortBy.None) {
                        IsAscending = isAscend2Set;
                        return;
                    }
                } else if (sortBy2Set == SortBy.Certified) {
                    isAscend2Set = false;
                } else {
                    isAscend2Set = true;
                }

                MainViewModelStatusChangedMsg msg = new MainViewModelStatusChangedMsg { Sender = this };
                // The old and new orders are both carried in the message, and it is sent before
                // the properties change, so the old value reflects the state before the change.
                msg.setMsg(ChangedStatusElement.SortBy, new SortByOrder(this.SortBy, IsAscending), new SortByOrder(sortBy2Set, isAscend2Set));
                Messenger.Default.Send(msg, WindowId);

                SortBy = sortBy2Set;
                IsAscending = isAscend2Set;
                RefreshCandidateList();
                // For a direction pick, the selected item ends up as the field item rather than
                // the Ascend or Descend entry.
                _selectedItem = FindItem(_sortBy);
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Direction entries are compared against IsAscending, and all other entries against
        /// SortBy.
        /// </summary>
        private bool IsTheSameWithSelected(SortBy newSortBy) {
            if (newSortBy == SortBy.Ascend || newSortBy == SortBy.Descend) {
                return IsAscending == (newSortBy == SortBy.Ascend);
            } else {
                return SortBy == newSortBy;
            }
        }

        /// <summary>
        /// Marks the item equal to SortBy as selected. When SortBy is not None, it also marks
        /// Ascend or Descend to match IsAscending, and it deselects the rest. For example, field X
        /// descending leaves X and Descend selected. With SortBy None, neither direction entry is
        /// selected.
        /// </summary>
        private void RefreshCandidateList() {
            bool isChanged = false;
            foreach (var item in CandidateList) {
                if ((item as WidgetCollectionDataItem<SortBy>).DataItem == SortBy) {
                    isChanged = isChanged || (item as WidgetCollectionDataItem<SortBy>).IsSelected;
                    (item as WidgetCollectionDataItem<SortBy>).IsSelected = true;
                    continue;
                } else if ((item as WidgetCollectionDataItem<SortBy>).DataItem == SortBy.Ascend && SortBy != SortBy.None && IsAscending) {
                    isChanged = isChanged || (item as WidgetCollectionDataItem<SortBy>).IsSelected;
                    (item as WidgetCollectionDataItem<SortBy>).IsSelected = true;
                    continue;
                } else if ((item as WidgetCollectionDataItem<SortBy>).DataItem == SortBy.Descend && SortBy != SortBy.None && !IsAscending) {
                    isChanged = isChanged || (item as WidgetCollectionDataItem<SortBy>).IsSelected;
                    (item as WidgetCollectionDataItem<SortBy>).IsSelected = true;
                    continue;
                } else {
                    isChanged = isChanged || !(item as WidgetCollectionDataItem<SortBy>).IsSelected;
                    (item as WidgetCollectionDataItem<SortBy>).IsSelected = false;
                    continue;
                }
            }
            if (isChanged) {
                RaisePropertyChanged("CandidateList");
            }
        }

        public SortBy SortBy {
            get { return _sortBy; }
            set {
                if (_sortBy == value)
                    return;

                _sortBy = value;
                RaisePropertyChanged("SortBy");
            }
        }

        public bool IsAscending {
            get { return _isAscending; }
            set {
                if (_isAscending == value)
                    return;

                _isAscending = value;
                RaisePropertyChanged("IsAscending");
            }
        }

        public SmartFolder SmartFolder {
            get { return _smartFolder; }
            set {
                // Every assignment reloads the data, even for the same folder, and then reapplies
                // the selection.
                _smartFolder = value;
                LoadData();
                RaisePropertyChanged("SelectedItem");
                RefreshCandidateList();
            }
        }

        public Workstation.Model.Domain.IWorkstationObject ParentBrowsingNode {
            get { return _parentBrowsingNode; }
            set {
                // Data is reloaded only when the old or new node is a LocalProject; other node
                // changes are only stored.
                bool needRefresh = (_parentBrowsingNode is Workstation.Model.Domain.Local.LocalProject)
                                || (value is Workstation.Model.Domain.Local.LocalProject);
                _parentBrowsingNode = value;
                if (needRefresh) {
                    LoadData();
                    RaisePropertyChanged("SelectedItem");
                    RefreshCandidateList();
                }
            }
        }
        #endregion Widget Ctrl Properties
    }
}
