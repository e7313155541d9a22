/*
 * Builds the list of arrangement choices for the current smart folder and parent node, tracks
 * which choice is selected, and keeps that choice in step with other view models through
 * status-changed messages scoped to this window. Initialize copies a status snapshot into the
 * shared _arrangeBy, _smartFolder and _parentBrowsingNode fields, builds the candidates through
 * the service and subscribes to messages. Incoming messages update those fields and may rebuild
 * the list, while a selection made in the list goes back out as a message. Messages this instance
 * sent itself are ignored, so its own changes do not come back as input.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Utils;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;

namespace Workstation.ViewModel
{
    public class ArrangeByCtrlViewModel : WorkstationViewModelBase, IArrangeByCtrlViewModel
    {
        #region Fields
        private readonly IArrangeByService _service;
        private List<WidgetCollectionDataItem<ArrangeBy>> _candidateList;
        private string _controlname = Constants.ARRANGEBY_CONTROL_NAME;
        private bool _isEnabled = true;
        private WidgetCollectionDataItem<ArrangeBy> _selectedItem;
        #endregion Fields

        #region Constructors
        public ArrangeByCtrlViewModel(IArrangeByService service)
        {
            _service = service;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Writes the fields directly instead of going through the property setters, so the
        /// candidate list is built once here and no setter side effects run.
        /// </summary>
        public void Initialize(MainViewModelStatus initialStatus)
        {
            _parentBrowsingNode = initialStatus.ParentBrowsingNode;
            _arrangeBy = initialStatus.ArrangeBy;
            _smartFolder = initialStatus.BrowseObjectKey;
            UpdateCandidateList(_smartFolder, _parentBrowsingNode);

            // Unregistering first means a second call to Initialize does not leave two handlers
            // that would process each message twice.
            Messenger.Default.Unregister<MainViewModelStatusChangedMsg>(this);
            Messenger.Default.Register<MainViewModelStatusChangedMsg>(this, WindowId, (msg) => HandleUiChangedMsg(msg));
        }

        private void HandleUiChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Skips messages this instance sent, such as those from the SelectedItem setter or
            // from the fallback in UpdateCandidateList, so a change does not loop back into it.
            if (msg == null || msg.Sender == this)
            {
                return;
            }

            switch (msg.ChangedUIElement)
            {
                case ChangedStatusElement.ArrangeBy:
                    ArrangeBy = (ArrangeBy)msg.NewValue;
                    break;

                case ChangedStatusElement.SmartFolder:
                    SmartFolder = (SmartFolder)msg.NewValue;
                    break;

                case ChangedStatusElement.ParentBrowsingNode:
                    // The cast with as turns a value that is not an IWorkstationObject into null,
                    // and the setter rebuilds the list only when a LocalProject is involved.
                    ParentBrowsingNode = msg.NewValue as IWorkstationObject;
                    break;

                // The arrange-by and parent node go straight into the fields without their
                // setters, and then only the SmartFolder setter runs, so one rebuild happens and
                // it sees all three new values.
                case ChangedStatusElement.MultipleUI:
                    var newStatus = msg.NewValue as MainViewModelStatus;
                    if (newStatus != null)
                    {
                        _arrangeBy = newStatus.ArrangeBy;
                        _parentBrowsingNode = newStatus.ParentBrowsingNode;
                        SmartFolder = newStatus.BrowseObjectKey;
                    }
                    break;
            }
        }

        /// <summary>
        /// Wraps each ArrangeBy from the service in a list item and wires its change events to
        /// HandleSelectionChanged. If the current arrangement is not an enabled candidate, it falls
        /// back to the service default. Example: _arrangeBy is X and the new list holds only Y and
        /// Z, so the default, say Y, is fetched, an X to Y message is sent, and then _arrangeBy
        /// becomes Y.
        /// </summary>
        private void UpdateCandidateList(SmartFolder browsingObjectKey, IWorkstationObject parentBrowsingNode)
        {
            List<ArrangeBy> candidates = _service.GetData(browsingObjectKey, parentBrowsingNode);
            var newCandidateList = new List<WidgetCollectionDataItem<ArrangeBy>>();
            candidates.ForEach(p =>
            {
                var item = new WidgetCollectionDataItem<ArrangeBy> { DataItem = p };
                item.PropertyChanged += HandleSelectionChanged;
                newCandidateList.Add(item);
            });

            CandidateList = newCandidateList;

            if (!newCandidateList.Cast<WidgetCollectionDataItem<ArrangeBy>>().Any(p => (p.IsEnabled && p.DataItem == _arrangeBy)))
            {
                var newArrangeBy = _service.GetDefaultArrangeBy(SmartFolder, parentBrowsingNode);
                if (_arrangeBy != newArrangeBy)
                {
                    // The message goes out before _arrangeBy is overwritten so it can carry the
                    // old value. It is marked transient and sent with Sender set to this, so this
                    // instance's own handler ignores it.
                    Messenger.Default.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ArrangeBy, _arrangeBy,
                        newArrangeBy)
                    {
                        Sender = this,
                        IsTransient = true
                    }, WindowId);
                    _arrangeBy = newArrangeBy;
                }
            }

            // The selected flags are refreshed only after _arrangeBy has its final value.
            // _selectedItem is written directly to avoid the SelectedItem setter, which would send
            // a second message. It can be null if the default is not in the list.
            RefreshCandidateList();
            _selectedItem = FindItem(_arrangeBy);
            RaisePropertyChanged("SelectedItem");

            IsEnabled = _service.IsEnabled(browsingObjectKey);
        }

        /// <summary>
        /// Returns the first candidate whose DataItem equals the given arrangement by ==, or null
        /// when there is no match or the list is empty.
        /// </summary>
        private WidgetCollectionDataItem<ArrangeBy> FindItem(ArrangeBy arrangeBy)
        {
            return CandidateList.Find(p => p.DataItem == arrangeBy);
        }

        private void RefreshCandidateList()
        {
            // Marks only the items matching the current arrangement as selected. Any change
            // notification raised by these assignments reaches HandleSelectionChanged while
            // _arrangeBy already holds the new value.
            CandidateList.ForEach(item => { item.IsSelected = (item.DataItem == ArrangeBy); });
            RaisePropertyChanged("CandidateList");
        }

        /// <summary>
        /// Runs for every property change raised by an item, not only for selection changes.
        /// Selecting an item makes it SelectedItem. Deselecting the item for the current
        /// arrangement turns its flag back on, so the list can never end up with no selection.
        /// </summary>
        private void HandleSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            var selectedItem = sender as WidgetCollectionDataItem<ArrangeBy>;
            if (selectedItem != null)
            {
                if (selectedItem.IsSelected)
                {
                    SelectedItem = selectedItem;
                }
                else
                {
                    if (selectedItem.DataItem == ArrangeBy)
                    {
                        selectedItem.IsSelected = true;
                    }
                }
            }
        }
        #endregion Methods

        #region Properties
        public List<WidgetCollectionDataItem<ArrangeBy>> CandidateList
        {
            // Creates an empty list on first read, so FindItem and RefreshCandidateList never work
            // on null.
            get { return _candidateList ?? (_candidateList = new List<WidgetCollectionDataItem<ArrangeBy>>()); }
            set
            {
                _candidateList = value;
                RaisePropertyChanged("CandidateList");
            }
        }

        public string ControlName
        {
            get { return _controlname; }
            set
            {
                _controlname = value;
                RaisePropertyChanged("ControlName");
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public WidgetCollectionDataItem<ArrangeBy> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                Debug.Assert(value != null, "Must never be null");
                // Returns early for the same item, for null, or for an item carrying the
                // arrangement that is already current, so no duplicate message is sent. Otherwise
                // it broadcasts the old-to-new change before updating the fields.
                if (_selectedItem == value || value == null || _arrangeBy == value.DataItem)
                {
                    return;
                }
                Messenger.Default.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ArrangeBy, _arrangeBy,value.DataItem)
                {
                    Sender = this
                }, WindowId);

                _arrangeBy = value.DataItem;
                _selectedItem = value;
                RefreshCandidateList();
                RaisePropertyChanged("SelectedItem");
            }
        }

        private ArrangeBy _arrangeBy;
        public ArrangeBy ArrangeBy
        {
            get { return _arrangeBy; }
            // Used for changes that arrive by message, so unlike SelectedItem it sends nothing.
            // _selectedItem becomes null when the value is not in the current list.
            set
            {
                if (_arrangeBy == value)
                {
                    return;
                }
                _arrangeBy = value;
                _selectedItem = FindItem(value);
                RefreshCandidateList();
                RaisePropertyChanged("SelectedItem");
            }
        }

        private IWorkstationObject _parentBrowsingNode;
        public IWorkstationObject ParentBrowsingNode
        {
            get { return _parentBrowsingNode; }
            set
            {
                // The list is rebuilt only when the old or the new node is a LocalProject. Moving
                // between two other nodes just stores the value.
                bool dirtyCandidateList = _parentBrowsingNode is LocalProject || value is LocalProject;
                _parentBrowsingNode = value;
                if (dirtyCandidateList)
                {
                    UpdateCandidateList(_smartFolder, _parentBrowsingNode);
                }
            }
        }

        private SmartFolder _smartFolder;
        public SmartFolder SmartFolder
        {
            get { return _smartFolder; }
            // Always rebuilds the candidate list, even when the same folder is assigned again.
            set
            {
                _smartFolder = value;
                UpdateCandidateList(_smartFolder, _parentBrowsingNode);
            }
        }
        #endregion Properties
    }
}
