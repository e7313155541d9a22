/*
 * Backs a view-style selector. It holds the current ViewStyle and a candidate list from
 * IViewStyleService for the current smart folder and parent node, and it marks the items whose
 * DataItem equals ViewStyle as selected. The constructor loads a list for the default folder with
 * AsIcons. Initialize replaces that list with data for the given status and registers on
 * Messenger.Default for status messages scoped by WindowId. Choosing a SelectedItem broadcasts a
 * ViewStyle message, and incoming messages update the style, folder or node. LoadData falls back
 * to AsIcons with a transient message when the current style is not an enabled candidate.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
namespace Workstation.ViewModel {
    using Workstation.ViewModel.Classes;
    using Workstation.ViewModel.Enums;
    using Workstation.ViewModel.Interfaces;
    using Workstation.ViewModel.Services;
    using Workstation.ViewModel.Services.Messages;
    using System.Collections.Generic;
    using System.Windows.Data;

    public class ViewStyleCtrlViewModel : WorkstationViewModelBase, IViewStyleCtrlViewModel {
        private readonly IViewStyleService _viewStyleService;

        #region ctor
        public ViewStyleCtrlViewModel(IViewStyleService service) {
            _viewStyleService = service;
            if (_viewStyleService != null) {
                // In the constructor, _smartFolder still holds its default value and no parent
                // node is passed.
                _candidateList = _viewStyleService.GetData(_smartFolder, null);
                _viewStyle = ViewStyle.AsIcons;
                _selectedItem = FindItem(ViewStyle);
            }
        }

        public void Initialize(MainViewModelStatus initialStatus) {
            _smartFolder = initialStatus.BrowseObjectKey;
            _parentBrowsingNode = initialStatus.ParentBrowsingNode;
            if (_viewStyleService != null) {
                // The parent node is passed here, as in LoadData.
                _candidateList = _viewStyleService.GetData(_smartFolder, _parentBrowsingNode);
                // The style is set directly on the field, so no ViewStyle notification is raised
                // here.
                _viewStyle = initialStatus.ViewStyle;
                _selectedItem = FindItem(ViewStyle);
                RefreshCandidateList();
            }

            // Unregistering first keeps repeated Initialize calls from stacking handlers on the
            // shared default messenger.
            Messenger.Default.Unregister<MainViewModelStatusChangedMsg>(this);
            Messenger.Default.Register<MainViewModelStatusChangedMsg>(this, WindowId, (msg) => { HandleUIChangedMsg(msg); });
        }

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg) {
            if (msg == null || msg.Sender == this)
                return;

            switch (msg.ChangedUIElement) {
                case ChangedStatusElement.ViewStyle:
                    // NewValue is unboxed, so it must be a ViewStyle.
                    ViewStyle = (ViewStyle) msg.NewValue;
                    _selectedItem = FindItem(ViewStyle);
                    RefreshCandidateList();
                    RaisePropertyChanged("SelectedItem");
                    break;
                case ChangedStatusElement.SmartFolder:
                    SmartFolder = (SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    ParentBrowsingNode = msg.NewValue as Workstation.Model.Domain.IWorkstationObject;
                    break;
                case ChangedStatusElement.MultipleUI:
                    var newStatus = msg.NewValue as MainViewModelStatus;
                    if (newStatus != null) {
                        // The style is applied before SmartFolder, so the LoadData call in that
                        // setter checks the new style against the new folder and node.
                        ViewStyle = newStatus.ViewStyle;
                        _parentBrowsingNode = newStatus.ParentBrowsingNode;
                        SmartFolder = newStatus.BrowseObjectKey;
                    }
                    break;
                default:
                    break;
            }
        } 
        #endregion ctor

        #region Widget Ctrl Properties
        private ListCollectionView _candidateList;
        private ViewStyle _viewStyle;
        private WidgetCollectionDataItem<ViewStyle> _selectedItem;
        /// <summary>
        /// Assigning a new list derives the selected item and the IsSelected flags again for that
        /// list.
        /// </summary>
        public ListCollectionView CandidateList {
            get { return _candidateList; }
            set {
                _candidateList = value;
                _selectedItem = FindItem(ViewStyle);
                RefreshCandidateList();
                RaisePropertyChanged("CandidateList");
            }
        }

        private string _controlname = "ViewStyle: ";
        /// <summary>
        /// No change notification is raised when this is set.
        /// </summary>
        public string ControlName {
            get { return _controlname; }
            set { _controlname = value; }
        }

        public ViewStyle ViewStyle {
            get { return _viewStyle; }
            set {
                _viewStyle = value;
                RaisePropertyChanged("ViewStyle");
            }
        }

        public WidgetCollectionDataItem<ViewStyle> SelectedItem {
            get { return _selectedItem; }
            set {
                // A null value, the same item object, or a style equal to the current one is
                // ignored.
                if (_selectedItem == value || value == null || ViewStyle == value.DataItem)
                    return;

                // The style and the item flags are updated before the broadcast; the message
                // carries a null old value.
                ViewStyle = value.DataItem;
                RefreshCandidateList();

                MainViewModelStatusChangedMsg msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.ViewStyle, null, ViewStyle) { Sender = this };
                Messenger.Default.Send(msg, WindowId);

                _selectedItem = FindItem(ViewStyle);
                RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// An item is selected only when its DataItem equals ViewStyle. CandidateList is announced
        /// on every call.
        /// </summary>
        private void RefreshCandidateList() {
            foreach (var item in CandidateList) {
                (item as WidgetCollectionDataItem<ViewStyle>).IsSelected = (item as WidgetCollectionDataItem<ViewStyle>).DataItem == ViewStyle;
            }
            RaisePropertyChanged("CandidateList");
        }

        private WidgetCollectionDataItem<ViewStyle> FindItem(ViewStyle viewStyle) {
            if (_candidateList == null)
                return null;

            foreach (var item in _candidateList) {
                if ((item as WidgetCollectionDataItem<ViewStyle>).DataItem == viewStyle)
                    return item as WidgetCollectionDataItem<ViewStyle>;
            }

            return null;
        }

        private SmartFolder _smartFolder;
        /// <summary>
        /// Every assignment reloads the data, even for the same folder.
        /// </summary>
        public SmartFolder SmartFolder {
            get { return _smartFolder; }
            set {
                _smartFolder = value;
                LoadData();
                RaisePropertyChanged("SmartFolder");
            }
        }

        private Workstation.Model.Domain.IWorkstationObject _parentBrowsingNode;
        public Workstation.Model.Domain.IWorkstationObject ParentBrowsingNode {
            get { return _parentBrowsingNode; }
            set {
                // Data is reloaded only when the old or new node is a LocalProject.
                bool needRefresh = (_parentBrowsingNode is Workstation.Model.Domain.Local.LocalProject)
                                || (value is Workstation.Model.Domain.Local.LocalProject);
                _parentBrowsingNode = value;
                if (needRefresh) {
                    LoadData();
                }
            }
        } 
        #endregion Widget Ctrl Properties

        /// <summary>
        /// Fetches the candidates for the current folder and node. If no enabled item matches the
        /// current style, it falls back to AsIcons. For example, with style X disabled in a new
        /// folder, a transient message (X to AsIcons) is sent, ViewStyle becomes AsIcons, and that
        /// item is marked and selected.
        /// </summary>
        private void LoadData() {
            _candidateList = _viewStyleService.GetData(_smartFolder, _parentBrowsingNode);
            if (!((_candidateList.SourceCollection as List<WidgetCollectionDataItem<ViewStyle>>).Exists(p => (p.IsEnabled && p.DataItem == _viewStyle)))) {
                // the newViewStyle is invalid for the current ParentBrowsingNode
                // send message to update the ViewStyle & UI
                ViewStyle defaultViewStyle = ViewStyle.AsIcons;
                // The message is sent before ViewStyle changes, so its old value is still the
                // rejected style.
                Messenger.Default.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ViewStyle, _viewStyle, defaultViewStyle) { Sender = this, IsTransient = true },
                        WindowId);

                ViewStyle = defaultViewStyle;
            }
            RefreshCandidateList();

            _selectedItem = FindItem(_viewStyle);
            RaisePropertyChanged("SelectedItem");
        }
    }
}
