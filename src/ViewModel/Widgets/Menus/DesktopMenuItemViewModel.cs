/*
 * Drives the menu bar and the right-click menus of one desktop browsing window. It mirrors that
 * window's browsing state (view mode, smart folder, view style, arrange and sort settings, parent
 * node and selection) from messenger traffic scoped by WindowId, and broadcasts its own changes
 * back through the same messenger. Each menu action is a lazily created RelayCommand whose
 * can-execute check reads that mirrored state, so a command is only as current as the last message
 * received. Most actions are carried out elsewhere: the command sends a WorkStationObjectAction or
 * window-creation message, or calls a service. Initialize must run before the menus are used,
 * because it loads the top menus and registers the message handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.View.Utils;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation_Integration;
using Workstation.Model.Domain.Local;
using Workstation.ViewModel.Managers;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Domain.Cloud;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// Exposes menu data plus one command per menu entry. DesktopMenuService gets a reference to
    /// this instance, and its RefreshMenus calls pass this instance back, so the service can read
    /// the commands and state defined here when it rebuilds a menu list.
    /// </summary>
    public class DesktopMenuItemViewModel : WorkstationViewModelBase,
                                               IDesktopMenuItemViewModel
    {
        /// <summary>
        /// Types that CanExecuteCopy rejects. Matching uses IsAssignableFrom, so any class
        /// implementing one of the interfaces, or deriving from RestMyPersonalObjectFolder, is also
        /// rejected.
        /// </summary>
        private readonly List<Type> _unsupportedTypeToCopy = new List<Type>()
        {
            typeof(IWorkstationEnvironment),
                typeof(IWorkstationProject),
                typeof(ILocalFileInfo),
                typeof (RestMyPersonalObjectFolder)
        };

        private IEnvironmentService _envService;
        private IBrowsingRestObjectService _browsingRestObjectService;
        private IBroadcastOperationService _objectOperationService;
        private ICertifyRestObjectService _certifyRestObjectService;
        private IOnetierSingleInstance _desktopApi;
        private readonly IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private IGlobalizationService _globalizationService;
        private ILocalizedConstantsService _localizedConstantsService;
        private DesktopMenuService _menuService;

        /// <summary>
        /// Cached menu lists. Most are built on first read by the menu service and later replaced
        /// by refreshed lists, which raises PropertyChanged so bound menus redraw.
        /// </summary>
        private List<MenuDataItem> _browsingPanelContextMenus;
        private List<MenuDataItem> _browsingObjectsContextMenus;
        private Dictionary<string, PluginMenuDataItem> _smartFolderMenus;
        private List<MenuDataItem> _envTreeViewObjectContextMenus;
        private IEnumerable<RestEnvironment> _connectedEnvironments;

        /// <summary>
        /// Local mirror of the window's browsing state. HandleUIChangedMsg writes these fields
        /// directly, so changes that come from other senders are not broadcast again.
        /// </summary>
        private bool _isOnline;
        private bool _hasConnected;
        private IWorkstationObject _parentBrowsingNode;
        private ViewMode _viewMode;
        private SmartFolder _smartFolder;
        private ViewStyle _viewStyle;
        private ArrangeBy _arrangeBy;
        private SortBy _sortBy;
        private bool _isAscending;
        /// <summary>
        /// Backing fields for the commands. Each command property creates its RelayCommand on first
        /// read, so bindings share one instance and can-execute re-queries reach that instance.
        /// </summary>
        private RelayCommand<MenuDataItem> _openTopSubmenuCommand;
        private RelayCommand<MenuDataItem> _openEnvMenuCommand;
        private RelayCommand _newDossierCommand;
        private RelayCommand _closeWindowCommand;
        private RelayCommand _addEnvCommand;
        private RelayCommand _editEnvCommand;
        private RelayCommand _openDossierFileCommand;
        private RelayCommand _newApplicationCommand;
        private RelayCommand _getShareLinkCommand;
        private RelayCommand _viewInBrowserCommand;
        private RelayCommand _getInfoCommand;
        private RelayCommand _copyToCommand;
        private RelayCommand _moveToCommand;
        private RelayCommand _newFolderCommand;
        private RelayCommand _newFolderCommandFromSelected;
        private RelayCommand _createDossierByClientObjectCommand;
        private RelayCommand _closeApplicationCommand;
        private RelayCommand _renameCommand;
        private RelayCommand _deleteCommand;
        private OperationAuthorization _operationAuthorization;
        private RelayCommand _copyCommand;
        private RelayCommand _pasteCommand;
        private RelayCommand _selectAllCommand;
        private RelayCommand _downloadToFileCommand;
        private RelayCommand<MenuDataItem> _openContextSubmenuCommand;
        private RelayCommand _disconnectRestEnvCommand;
        private RelayCommand _connectRestEnvCommand;
        private RelayCommand _removeEnvCommand;
        private RelayCommand _updateProjectSelectionCommand;
        private RelayCommand _viewRelatedContentCommand;
        private RelayCommand _openCommand;
        private RelayCommand _openInPauseModeCommand;
        private RelayCommand _copyLinkCommand;
        private RelayCommand _certifyCommand;
        private RelayCommand _decertifyCommand;
        private RelayCommand _manageSecurityAccessCommand;
        private RelayCommand _treeViewConnectRestEnvCommand;
        private RelayCommand _treeViewDisconnectRestEnvCommand;
        private RelayCommand _removeFromLibraryCommand;
        private RelayCommand<MenuDataItem> _viewModeCommand;
        private RelayCommand<MenuDataItem> _viewStyleCommand;
        private RelayCommand<MenuDataItem> _arrangeByCommand;
        private RelayCommand<MenuDataItem> _sortByCommand;
        private RelayCommand _downloadRCommand;
        private RelayCommand _openVizBuilderCommand;
        private RelayCommand<MenuDataItem> _bringFrontCommand;
        private RelayCommand _bringAllFrontCommand;
        private RelayCommand _aboutCommand;
        private RelayCommand _onlineHelpCommand;
        private RelayCommand _onlinePrivacyCommand;
        private RelayCommand _onlineDossierHelpCommand;
        /// <summary>
        /// Read once from the infrastructure service in the constructor and never updated
        /// afterwards.
        /// </summary>
        public bool IsDeveloperMode { get; private set; }
        private List<PluginEnvironmentInformationDTO> _pluginEnvironmentInformation;

        public DesktopMenuItemViewModel(IEnvironmentService envService,
                                        IBroadcastOperationService objectOperationService,
                                        IMessenger messenger,
                                        ICertifyRestObjectService certifyRestObjectService,
                                        IBrowsingRestObjectService browsingRestObjectService,
                                        IOnetierSingleInstance desktopApi,
                                        IOpenExternalWebBrowserService openExternalWebBrowserService,
                                        IGlobalizationService globalizationService,
                                        ILocalizedConstantsService localizedConstantsService,
                                        View.Services.IWindowService windowService,
                                        IArrangeByService arrangeByService,
                                        ISortByService sortByService,
                                        IPluginManager pluginManager,
                                        IInfrastructureService infrastructureService)
        {
            // MessengerInstance must be assigned before DesktopMenuService is constructed, because
            // the service is handed this messenger.
            _envService = envService;
            MessengerInstance = messenger;
            _browsingRestObjectService = browsingRestObjectService;
            _objectOperationService = objectOperationService;
            _certifyRestObjectService = certifyRestObjectService;
            _desktopApi = desktopApi;
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _globalizationService = globalizationService;
            _localizedConstantsService = localizedConstantsService;
            IsDeveloperMode = infrastructureService.IsDeveloperMode;
            _menuService = new DesktopMenuService(this, localizedConstantsService, windowService, arrangeByService, sortByService, MessengerInstance, pluginManager);
        }

        /// <summary>
        /// Copies the window's starting state from mainViewModelStatus, loads the top and
        /// smart-folder menus, then subscribes to status, selection and online messages. Commands
        /// and menus read this state, so call this before showing the menus.
        /// </summary>
        public void Initialize(MainViewModelStatus mainViewModelStatus)
        {
            // Removing the old status registration first means a repeated Initialize does not add
            // a second status handler for this instance.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            IsOnline = _envService.IsConnected();
            HasConnected = mainViewModelStatus.HasConnected;
            _sortBy = mainViewModelStatus.SortBy;
            _isAscending = mainViewModelStatus.IsAscending;
            _arrangeBy = mainViewModelStatus.ArrangeBy;
            // BrowseObjectKey goes straight into _smartFolder, so the view mode is not changed
            // here. IsFolderMode stays at its current value until a status message or setter
            // changes it.
            _smartFolder = mainViewModelStatus.BrowseObjectKey;
            WindowContext = mainViewModelStatus.WindowContext;
            SetEnvironmentInfo(_envService.ConnectedEnvironments);
            _rootMenus = _menuService.GetTopMenus();
            _smartFolderMenus = _menuService.GetSmartFolderMenus();
            // Register messages
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, msg => HandleUIChangedMsg(msg));
            MessengerInstance.Register<BrowsingSelectionChangedMsg>(this, WindowId, msg => HandleSelectionChanged(msg));
            MessengerInstance.Register<OnlineStatusChangeMsg>(this, msg => UpdateOnline(msg));
        }

        public List<MenuDataItem> BrowsingPanelContextMenus
        {
            // Built on first read by the menu service. After that, OpenContextSubmenuCommand
            // replaces the list with a refreshed copy.
            get { return _browsingPanelContextMenus ?? (_browsingPanelContextMenus = _menuService.GetPanelContextMenu()); }
            set
            {
                _browsingPanelContextMenus = value;
                RaisePropertyChanged("BrowsingPanelContextMenus");
            }
        }

        public List<MenuDataItem> BrowsingObjectsContextMenus
        {
            // Has no lazy default: it stays null until OpenContextSubmenuCommand assigns the menu
            // chosen by GetCurrentObjectContextMenu.
            get { return _browsingObjectsContextMenus; }
            private set
            {
                _browsingObjectsContextMenus = value;
                RaisePropertyChanged("BrowsingObjectsContextMenus");
            }
        }

        public Dictionary<string, PluginMenuDataItem> SmartFolderMenus
        {
            get { return _smartFolderMenus ?? (_smartFolderMenus = _menuService.GetSmartFolderMenus()); }
            set
            {
                _smartFolderMenus = value;
                RaisePropertyChanged("SmartFolderMenus");
            }
        }

        public List<MenuDataItem> EnvTreeViewObjectContextMenus
        {
            // On first read, the tree-view menu is chosen from the type of ParentBrowsingNode at
            // that moment. A null node passes a null type to the menu service. Later changes of
            // the node only take effect through OpenEnvMenuCommand's refresh.
            get { return _envTreeViewObjectContextMenus ?? (_envTreeViewObjectContextMenus = _menuService.GetTreeViewContextMenu(ParentBrowsingNode?.WorkstationObjectType)); }
            set
            {
                _envTreeViewObjectContextMenus = value;
                RaisePropertyChanged("EnvTreeViewObjectContextMenus");
            }
        }

        /// <summary>
        /// Going online sets HasConnected to true. Going offline leaves it true, because the
        /// HasConnected setter never turns it back to false.
        /// </summary>
        private void UpdateOnline(OnlineStatusChangeMsg onlineStatusMsg)
        {
            IsOnline = onlineStatusMsg.IsOnline;
            HasConnected = onlineStatusMsg.IsOnline;
            SetEnvironmentInfo(onlineStatusMsg.ConnectedEnvironments);
        }

        /// <summary>
        /// Keeps only environments that are RestEnvironment and drops the others. The query is
        /// deferred, so it is evaluated again each time _connectedEnvironments is enumerated. A
        /// null input leaves the field null.
        /// </summary>
        private void SetEnvironmentInfo(IEnumerable<IWorkstationEnvironment> envs)
        {
            _connectedEnvironments = envs?.Select(e => e as RestEnvironment).Where(e => e != null);
            SetPluginEnvironmentInfo();
        }
        /// <summary>
        /// Runs on a thread-pool task, so the caller does not wait. The
        /// PluginEnvironmentInformation setter, and its PropertyChanged event, therefore run on
        /// that pool thread.
        /// </summary>
        private void SetPluginEnvironmentInfo()
        {
            Task.Run(async () =>
            {
                try
                {
                    // Asks the environment service for environments using
                    // ConnectionStatus.Disconnected as the argument, then keeps only the
                    // RestEnvironment values of the returned dictionary.
                    var allEnvironments = await _envService.GetEnvironments(ConnectionStatus.Disconnected);

                    var environments = allEnvironments.Values.OfType<RestEnvironment>().ToList();
                    // When no RestEnvironment is returned, the previous plugin information is left
                    // in place rather than cleared.
                    if (!environments.IsEmpty())
                    {
                        PluginEnvironmentInformation = new List<PluginEnvironmentInformationDTO>(
                            environments.Select(e => new PluginEnvironmentInformationDTO(e)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure of the lookup or projection is logged and swallowed, so the task
                    // never faults and PluginEnvironmentInformation keeps its old value.
                    _logger.Error($"Can't retrieve environments list ", ex);
                }
            });
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            private set
            {
                // Raises PropertyChanged only on a real change. Repeated online messages with the
                // same value produce no notification.
                if (_isOnline == value) return;
                _isOnline = value;
                RaisePropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// Set once in Initialize from the window status. IsSelectorDialog compares it for equality
        /// against the save- and insert-file dialog contexts.
        /// </summary>
        public OperationAuthorization WindowContext { get; private set; }

        public bool HasConnected
        {
            get { return _hasConnected; }
            private set
            {
                // Once true, this never returns to false. For example, true then false keeps true,
                // and no event is raised.
                if (_hasConnected == value || _hasConnected) return;
                _hasConnected = value;
                RaisePropertyChanged("HasConnected");
            }
        }

        /// <summary>
        /// Plain field access with no change notification. HandleUIChangedMsg updates the same
        /// field for ParentBrowsingNode and MultipleUI messages.
        /// </summary>
        public IWorkstationObject ParentBrowsingNode
        {
            get { return _parentBrowsingNode; }
            set { _parentBrowsingNode = value; }
        }

        public ViewMode ViewMode
        {
            get { return _viewMode; }
            // A change broadcasts a SmartFolder status message for this window. Its new value is
            // read through the SmartFolder getter after _viewMode is updated: FolderMode sends
            // SmartFolder.Folder, and SmartMode sends the stored _smartFolder.
            set
            {
                if (_viewMode == value)
                    return;

                _viewMode = value;
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, null, SmartFolder) { Sender = this }, WindowId);
            }
        }

        /// <summary>
        /// True only when ViewMode is FolderMode. Setting it writes _viewMode directly, so unlike
        /// the ViewMode setter it sends no message.
        /// </summary>
        public bool IsFolderMode
        {
            get { return ViewMode == ViewMode.FolderMode; }
            set
            {
                if ((ViewMode == ViewMode.FolderMode) == value)
                    return;

                _viewMode = value ? ViewMode.FolderMode : ViewMode.SmartMode;
            }
        }

        public SmartFolder SmartFolder
        {
            // In folder mode this always reports SmartFolder.Folder and hides the stored smart
            // folder, which comes back when smart mode returns.
            get { return IsFolderMode ? SmartFolder.Folder : _smartFolder; }
            set
            {
                // Setting Folder only switches to folder mode and keeps the last smart folder. Any
                // other value is stored and switches to smart mode. Neither path sends a message.
                if (value != SmartFolder.Folder)
                {
                    _smartFolder = value;
                    IsFolderMode = false;
                }
                else
                    IsFolderMode = true;
            }
        }

        public ViewStyle ViewStyle
        {
            get { return _viewStyle; }
            set
            {
                if (value == _viewStyle)
                    return;
                // The message carries both the old and new style, so it is sent before the field
                // is overwritten. HandleUIChangedMsg skips messages whose Sender is this instance,
                // which stops the broadcast from being applied back here.
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ViewStyle, _viewStyle, value) { Sender = this }, WindowId);
                _viewStyle = value;
            }
        }

        public ArrangeBy ArrangeBy
        {
            get { return _arrangeBy; }
            set
            {
                if (_arrangeBy == value)
                    return;

                // Same order as ViewStyle: the old and new values go out in the message first,
                // then the field changes.
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ArrangeBy, _arrangeBy, value) { Sender = this }, WindowId);
                _arrangeBy = value;
            }
        }

        public SortBy SortBy
        {
            get { return _sortBy; }
            set
            {
                if (_sortBy == value) return;
                // Sort field and direction travel together as a SortByOrder. Here the new field is
                // paired with the current IsAscending value, and the receiver's handler reads
                // both.
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, null, new SortByOrder(value, IsAscending)) { Sender = this }, WindowId);
                _sortBy = value;
            }
        }

        public bool IsAscending
        {
            get { return _isAscending; }
            set
            {
                if (_isAscending == value) return;
                // Sends the current SortBy with the new direction, using the same SortBy status
                // element that the sort-field setter uses.
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, null, new SortByOrder(SortBy, value)) { Sender = this }, WindowId);
                _isAscending = value;
            }
        }

        /// <summary>
        /// The order matters. The SelectedObject setter rebuilds SelectedObjects around the single
        /// object, then the message's list replaces it. In the end, SelectedObjects is the
        /// message's list and the four environment commands re-query from the SelectedObjects
        /// setter.
        /// </summary>
        private void HandleSelectionChanged(BrowsingSelectionChangedMsg msg)
        {
            SelectedObject = msg.SelectedObject;
            SelectedObjects = msg.SelectedObjects;
        }

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Ignores this instance's own broadcasts. The other cases write backing fields
            // directly, so no new message goes out and two windows cannot echo a change back and
            // forth.
            if (msg == null || msg.Sender == this)
                return;

            switch (msg.ChangedUIElement)
            {
                case ChangedStatusElement.ViewStyle:
                    _viewStyle = (ViewStyle)msg.NewValue;
                    break;

                case ChangedStatusElement.ArrangeBy:
                    _arrangeBy = (ArrangeBy)msg.NewValue;
                    break;

                case ChangedStatusElement.SortBy:
                    var sortOrder = (SortByOrder)msg.NewValue;
                    _sortBy = sortOrder.Sort;
                    _isAscending = sortOrder.IsAscending;
                    break;

                case ChangedStatusElement.SmartFolder:
                    // Goes through the SmartFolder setter so that a Folder value switches to
                    // folder mode instead of being stored as a smart folder.
                    SmartFolder = (SmartFolder)msg.NewValue;
                    break;

                case ChangedStatusElement.ParentBrowsingNode:
                    _parentBrowsingNode = msg.NewValue as IWorkstationObject;
                    break;

                case ChangedStatusElement.MultipleUI:
                    // Applies a whole MainViewModelStatus snapshot at once. NewValue is expected
                    // to be a MainViewModelStatus for this case.
                    var status = msg.NewValue as MainViewModelStatus;
                    _viewStyle = status.ViewStyle;
                    SmartFolder = status.BrowseObjectKey;
                    _arrangeBy = status.ArrangeBy;
                    _sortBy = status.SortBy;
                    _isAscending = status.IsAscending;
                    _parentBrowsingNode = status.ParentBrowsingNode;
                    break;
            }
        }

        public List<MenuDataItem> RootMenus
        {
            // Loaded in Initialize from the menu service and refreshed each time a top menu opens
            // through OpenTopSubmenuCommand.
            get { return _rootMenus; }
            set
            {
                _rootMenus = value;
                RaisePropertyChanged("RootMenus");
            }
        }

        public IWorkstationObject SelectedObject
        {
            get { return _selectedObject; }
            // Selecting one object also resets SelectedObjects to a list holding just that object,
            // or to an empty list for null. The check is by reference, so setting the same object
            // again does nothing and EditEnvCommand is not re-queried.
            set
            {
                if (_selectedObject == value) return;
                _selectedObject = value;
                SelectedObjects.Clear();
                if (value != null)
                    SelectedObjects.Add(value);

                EditEnvCommand.RaiseCanExecuteChanged();
            }
        }

        public List<IWorkstationObject> SelectedObjects
        {
            // Never returns null to callers that read through this getter: an empty list is
            // created on first access.
            get { return _selectedObjects ?? (_selectedObjects = new List<IWorkstationObject>()); }
            set
            {
                _selectedObjects = value;

                // Only the four environment commands are told to re-query here. Other commands
                // check their conditions when WPF asks.
                DisconnectRestEnvCommand.RaiseCanExecuteChanged();
                ConnectRestEnvCommand.RaiseCanExecuteChanged();
                EditEnvCommand.RaiseCanExecuteChanged();
                RemoveEnvCommand.RaiseCanExecuteChanged();
            }
        }

        public DossierEditorWorkMode WorkMode
        {
            // Plain storage with no notification. CanPublish reads it to enable the share-link and
            // browser commands only for live dossiers.
            get { return _workMode; }
            set { _workMode = value; }
        }

        /// <summary>
        /// Select top menu item.
        /// </summary>
        public RelayCommand<MenuDataItem> OpenTopSubmenuCommand
        {
            get
            {
                return _openTopSubmenuCommand ?? (_openTopSubmenuCommand =
                                                  new RelayCommand<MenuDataItem>(p =>
                                                  {
                                                      try
                                                      {
                                                          // The clicked item p is unused. The whole root menu
                                                          // list is rebuilt by the service from this view
                                                          // model's current state and assigned back, which
                                                          // raises PropertyChanged. A failure shows a generic
                                                          // localized error popup instead of breaking the
                                                          // menu.
                                                          RootMenus = _menuService.RefreshMenus(this, RootMenus);
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          var errorString = _localizedConstantsService.UNKNOWN;
                                                          MessageBoxHelpers.PopupErrorMessage(ex, errorString, WindowId, MessengerInstance);
                                                      }
                                                  }));
            }
        }
        public RelayCommand<MenuDataItem> OpenEnvMenuCommand
        {
            get
            {
                return _openEnvMenuCommand ?? (_openEnvMenuCommand =
                                        new RelayCommand<MenuDataItem>(p =>
                                        {
                                            // Rebuilds the tree-view menu each time it opens, so
                                            // its entries follow the current ParentBrowsingNode
                                            // and command states.
                                            EnvTreeViewObjectContextMenus = _menuService.RefreshMenus(this, EnvTreeViewObjectContextMenus);
                                        }));
            }
        }

        /// <summary>
        /// Creates a new Document
        /// </summary>
        public RelayCommand NewDossierCommand
        {
            get
            {
                return _newDossierCommand ?? (_newDossierCommand =
                                           new RelayCommand(() =>
                                           {
                                               // The editor window is created by whoever handles
                                               // this message. The empty callback means this view
                                               // model does nothing once the editor opens.
                                               // ParentWindowId links the new window to this one.
                                               var wsMsg = new CreateDataObjectEditorWindowMessage(newDossierCommand =>
                                               {
                                               });
                                               wsMsg.ParentWindowId = WindowId;
                                               MessengerInstance.Send(wsMsg);
                                           }));
            }
        }

        /// <summary>
        /// Close
        /// </summary>
        public RelayCommand CloseWindowCommand
        {
            get
            {
                return _closeWindowCommand ?? (_closeWindowCommand =
                                            new RelayCommand(() =>
                                            {
                                                // Sent with WindowId as the token, so only the
                                                // handler registered for this window closes its
                                                // window.
                                                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                                            }));
            }
        }

        /// <summary>
        /// Create a new connection.
        /// </summary>
        public RelayCommand AddEnvCommand
        {
            get
            {
                return _addEnvCommand ?? (_addEnvCommand =
                                    new RelayCommand(() =>
                                    {
                                        // No environment is passed, so the connection window opens
                                        // for creating a new environment. The callback is empty,
                                        // and updates arrive through the environment service's own
                                        // messages.
                                        var wsMsg = new CreateConnectionWindowMessage(environment =>
                                        {
                                        });
                                        MessengerInstance.Send(wsMsg);
                                    }));
            }
        }

        public RelayCommand EditEnvCommand
        {
            get
            {
                return _editEnvCommand ?? (_editEnvCommand =
                                    new RelayCommand(() =>
                                    {
                                        // Passes the selected RestEnvironment so the connection
                                        // window opens in edit mode for it.
                                        var wsMsg = new CreateConnectionWindowMessage(SelectedObject as RestEnvironment, environment =>
                                        {
                                        });
                                        MessengerInstance.Send(wsMsg);
                                    },
                                                     () =>
                                    {
                                        // Enabled only when SelectedObject is a RestEnvironment.
                                        // Multi-selection leaves SelectedObject as the message
                                        // sets it, and SelectedObjects is not consulted.
                                        if (SelectedObject != null &&
                                        SelectedObject is RestEnvironment)
                                            return true;
                                        return false;
                                    }));
            }
        }

        public RelayCommand OpenDossierFileCommand
        {
            get
            {
                return _openDossierFileCommand ?? (_openDossierFileCommand =
                                                 new RelayCommand(() =>
                                                    {

                                                        // The callback runs after the user picks a file. It
                                                        // wraps the path in a LocalFileInfo belonging to the
                                                        // local project and asks for an editor window for
                                                        // it.
                                                        var msg = new CreateSystemOpenFileDialogMessage(selectedEVRELORFile =>
                                                            {
                                                                var localLib = LocalDataObjectHelper.GetLocalProject();
                                                                var loadedDossier = new LocalFileInfo(localLib, selectedEVRELORFile.LocalPath);

                                                                // The busy indicator is shown before the editor
                                                                // message is sent and hidden only in the editor's
                                                                // callback, so it stays up until the editor reports
                                                                // the opened file.
                                                                MessengerInstance.Send(
                                                                    new GenericMessage<WindowActions>(WindowActions.ShowBusy), WindowId);
                                                                Action<IWorkstationObject> action = (openedFile =>
                                                                {
                                                                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), WindowId);
                                                                });

                                                                CreateDataObjectEditorWindowMessage wsMsg = new CreateDataObjectEditorWindowMessage(loadedDossier, action);
                                                                wsMsg.ParentWindowId = WindowId;
                                                                MessengerInstance.Send(wsMsg);
                                                            });
                                                        // The dialog only accepts existing files, and its
                                                        // filter lists only the .evrelor extension.
                                                        msg.CheckFileExists = true;
                                                        msg.Filter = "CallaVia File|*.evrelor";
                                                        msg.ParentWindowId = WindowId;
                                                        MessengerInstance.Send(msg);

                                                    }));
            }
        }

        /// <summary>
        /// Creates a new application
        /// </summary>
        public RelayCommand NewApplicationCommand
        {
            get
            {
                return _newApplicationCommand ?? (_newApplicationCommand =
                                               new RelayCommand(() =>
                                                   {
                                                       // Asks for a new main window with no parent window
                                                       // id, so it opens independently of this one.
                                                       MessengerInstance.Send(new CreateMainWindowMessage());
                                                   }));
            }
        }

        public RelayCommand GetShareLinkCommand
        {
            get
            {
                return _getShareLinkCommand ?? (_getShareLinkCommand =
                                             new RelayCommand(() =>
                                                 {
                                                     // A selection that is not a RestObject passes null
                                                     // to the dialog message. The callback ignores the
                                                     // produced link, so the dialog itself handles
                                                     // copying or showing it.
                                                     var restObject = SelectedObject as RestObject;
                                                     Action<string> action = (shareLink =>
                                                     {
                                                         //DO nothing.
                                                     });

                                                     var msg = new CreateGetShareLinkDialogMessage(WindowId,
                                                                                               restObject,
                                                                                               action);
                                                     MessengerInstance.Send(msg);
                                                 },
                                                 CanPublish));
            }
        }

        /// <summary>
        /// Enabled only for a dossier while the window works in LiveDossier mode. With nothing
        /// selected, the null-conditional gives null, which does not equal Dossier.
        /// </summary>
        private bool CanPublish()
        {
            return (SelectedObject?.WorkstationObjectType == ClientObjectType.Dossier
                && WorkMode == DossierEditorWorkMode.LiveDossier);
        }

        public RelayCommand ViewInBrowserCommand
        {
            get
            {
                return _viewInBrowserCommand ?? (_viewInBrowserCommand =
                                              new RelayCommand(() =>
                                                  {
                                                      var restDossier = SelectedObject as RestObject;
                                                      try
                                                      {
                                                          // Validation errors become a localized popup naming
                                                          // the object, and the command stops before any link
                                                          // is built.
                                                          RestObjectEditorHelpers.EnsureRestObjectValidation(restDossier);
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          var errorString = string.Format(_localizedConstantsService.PUBLISH_ARGUMENTS_MISSING, restDossier?.Name);
                                                          MessageBoxHelpers.PopupErrorMessage(ex,errorString, WindowId, MessengerInstance);
                                                          return;
                                                      }
                                                      GetShareLinkAndOpenInBrowser(restDossier);
                                                  },
                                                  CanPublish));
            }
        }

        private void GetShareLinkAndOpenInBrowser(RestObject restDossier)
        {
            // The share link comes from the object itself. The external browser is opened against
            // the object's project environment so that environment's session details can be used.
            string link = restDossier.CreateShareLink();
            var env = restDossier.Project.EnvironmentDTO;
            _openExternalWebBrowserService.OpenWebBrowser(env, link, false, WindowId, null);
        }
        public RelayCommand GetInfoCommand
        {
            get
            {
                return _getInfoCommand ?? (_getInfoCommand =
                                        new RelayCommand(() =>
                                        {
                                            // All selected objects go to one properties window.
                                            // The can-execute below limits the count to
                                            // MAX_OBJECTS_OPEN_PROPERTY.
                                            var msg = new CreatePropertiesWindowMessage(SelectedObjects) { ParentWindowId = WindowId };
                                            MessengerInstance.Send(msg);
                                        },
                                                         () => //Disable when bulk objects or LocalProject or RestLibraryShortcut selected
                                        {
                                            return !SelectedObjects.IsEmpty() && SelectedObjects.Count <= Constants.MAX_OBJECTS_OPEN_PROPERTY &&
                                            SelectedObjects.All(selectedObject =>
                                                                selectedObject != null &&
                                                                !(selectedObject is LocalProject) &&
                                                                !(selectedObject is RestLibraryShortcut));
                                        }));
            }
        }

        public RelayCommand CopyToCommand
        {
            get
            {
                return _copyToCommand ?? (_copyToCommand =
                                       new RelayCommand(() =>
                                           {
                                               // The copy-to flow is carried out by the window's
                                               // handler for the CopyTo action. This command only
                                               // sends the action to this window.
                                               MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.CopyTo), WindowId);
                                           }, () => CanExecuteToCommand(OperationAuthorization.CopyToOperationDisabled)
                                              ));
            }
        }

        public RelayCommand MoveToCommand
        {
            get
            {
                return _moveToCommand ?? (_moveToCommand =
                                       new RelayCommand(() =>
                                       {
                                           // Same as CopyTo, but sends MoveTo and is gated by the
                                           // MoveToOperationDisabled flag.
                                           MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.MoveTo), WindowId);
                                       }, () => CanExecuteToCommand(OperationAuthorization.MoveToOperationDisabled)
                                              ));
            }
        }

        public bool IsOpenOperationAvailable
        {
            get
            {
                // OperationAuthorization is a flags value. Open is allowed unless the
                // OpenOperationDisabled bit is set.
                return !OperationAuthorization.HasFlag(OperationAuthorization.OpenOperationDisabled);
            }
        }

        public bool AreSelectedObjectsInSameProject
        {
            get
            {
                // An empty selection counts as in the same project.
                if (SelectedObjects.Count() == 0)
                {
                    return true;
                }
                // Every object is compared with the first object's Project using ==. For example,
                // two reports from project A and one from project B gives false.
                var selectedProject = SelectedObjects.First().Project;
                return SelectedObjects.All(y => y.Project == selectedProject);
            }
        }

        public RelayCommand NewFolderCommand
        {
            get
            {
                return _newFolderCommand ?? (_newFolderCommand =
                                          new RelayCommand(() =>
                                          {
                                              // Always enabled here. Where the folder is created
                                              // is decided by the window's NewFolder handler.
                                              MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.NewFolder), WindowId);
                                          }));
            }
        }

        public RelayCommand NewFolderFromSelectedCommand
        {
            get
            {
                return _newFolderCommandFromSelected ?? (_newFolderCommandFromSelected =
                                          new RelayCommand(() =>
                                          {
                                              MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.NewFolderFromSelected), WindowId);
                                          }, () => !SelectedObjects.IsEmpty()));
            }
        }

        public RelayCommand CreateDossierByClientObjectCommand
        {
            get
            {
                return _createDossierByClientObjectCommand ?? (_createDossierByClientObjectCommand =
                                                            new RelayCommand(() =>
                                                            {
                                                                // Only RestObject items of the selection are passed
                                                                // on. Local or environment items are dropped before
                                                                // the dossier is built.
                                                                DataEditorHelpers.CreateDossierByClientObject(SelectedObjects.Where(e => e is RestObject).Cast<RestObject>().ToList(), WindowId, MessengerInstance);
                                                            }, CanCreateDossier));
            }
        }

        /// <summary>
        /// Verify whether the selected objects contain client objects
        /// </summary>
        private bool CanCreateDossier()
        {
            if (SelectedObjects == null)
            {
                return false;
            }
            // True when at least one selected item is a RestObject. Mixed selections are allowed,
            // and the non-RestObject items are filtered out when the command runs.
            if (SelectedObjects.Where(e => e is RestObject).Cast<RestObject>().ToList()?.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared gate for CopyTo and MoveTo, tested in this order: the window's disabled flag, a
        /// non-empty selection, no personal folder selected, a smart folder that allows the
        /// operation, then per-object support.
        /// </summary>
        private bool CanExecuteToCommand(OperationAuthorization operationAuthorization)
        {
            if (OperationAuthorization.HasFlag(operationAuthorization))
            {
                return false;
            }
            if (SelectedObjects?.Count == 0)
            {
                return false;
            }
            if (SelectedObjects?.Any(element => element is RestMyPersonalObjectFolder) ?? false)
            {
                return false;
            }
            // Environments, PluginContent and MyLibrary never allow the operation. The four
            // content folders also cap the count at MaxObjectsSupportedForOperations and require
            // one shared project. Folder mode and other smart folders skip these two checks.
            switch (SmartFolder)
            {
                case SmartFolder.Environments:
                    return false;
                case SmartFolder.PluginContent:
                    return false;
                case SmartFolder.MyLibrary:
                    return false;
                case SmartFolder.Datasets:
                case SmartFolder.Reports:
                case SmartFolder.Documents:
                case SmartFolder.Dossiers:
                    if (SelectedObjects?.Count > Constants.MaxObjectsSupportedForOperations || !AreSelectedObjectsInSameProject)
                    {
                        return false;
                    }
                    break;
            }
            // Every selected object must report AreChangesSupported. For example, three dossiers
            // from one project in Dossiers pass only if all three do.
            return SelectedObjects?.All(p => p.AreChangesSupported()) == true; ;
        }

        public RelayCommand CloseApplicationCommand
        {
            get
            {
                return _closeApplicationCommand ?? (_closeApplicationCommand =
                                                 new RelayCommand(() =>
                                                     {
                                                         // Shuts down the whole WPF application, closing
                                                         // every window, not just this one.
                                                         Application.Current.Shutdown();
                                                     }));
            }
        }

        /// <summary>
        /// Gate for Rename. It needs exactly one focused object that is a RestObject, outside
        /// MyLibrary, not an environment or project, and whose environment is not disconnected.
        /// </summary>
        private bool CanExecuteSingleRestObjectOperation()
        {
            if (SelectedObject == null)
            {
                return false;
            }
            if (SelectedObjects.Any(element => element is RestMyPersonalObjectFolder))
            {
                return false;
            }
            if (SmartFolder == SmartFolder.MyLibrary)
            {
                return false;
            }
            if ((SelectedObject is IWorkstationEnvironment || SelectedObject is IWorkstationProject))
            {
                return false;
            }
            if (SelectedObject is RestObject)
            {
                // A missing project or environment along the chain counts as Disconnected, so such
                // objects cannot be renamed.
                return (SelectedObject.Project?.Environment?.Status ?? ConnectionStatus.Disconnected) !=
                       ConnectionStatus.Disconnected;
            }
            return false;
        }

        public RelayCommand RenameCommand
        {
            get
            {
                return _renameCommand ?? (_renameCommand =
                                       new RelayCommand(() =>
                                       {
                                           // Checked again at run time because the selection may
                                           // have changed since can-execute was last evaluated.
                                           if (SelectedObject != null)
                                           {
                                               MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Rename), WindowId);
                                           }
                                       }, CanExecuteSingleRestObjectOperation));
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand =
                                       new RelayCommand(() =>
                                       {
                                           MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Delete), WindowId);
                                       }, CanExecuteDeleteOperation));
            }
        }

        /// <summary>
        /// Delete takes multiple objects, unlike Rename. Every item must be a RestObject, none can
        /// be a personal folder, environment or project, and the count must not exceed
        /// MaxObjectsSupportedForOperations.
        /// </summary>
        private bool CanExecuteDeleteOperation()
        {
            if (SelectedObjects.IsEmpty())
            {
                return false;
            }
            if (SelectedObjects.Any(element => element is RestMyPersonalObjectFolder
                                               || element is IWorkstationEnvironment
                                               || element is IWorkstationProject))
            {
                return false;
            }
            // MyLibrary and UserManagement views never allow delete, whatever is selected.
            if (SmartFolder == SmartFolder.MyLibrary|| SmartFolder == SmartFolder.UserManagement)
            {
                return false;
            }
            return SelectedObjects.All(element => element is RestObject) &&
                   !(SelectedObjects.Count > Constants.MaxObjectsSupportedForOperations);
        }

        /// <summary>
        /// Set by the hosting window, with no change notification. It is read each time
        /// CanExecuteToCommand or IsOpenOperationAvailable runs.
        /// </summary>
        public OperationAuthorization OperationAuthorization
        {
            get { return _operationAuthorization; }
            set { _operationAuthorization = value; }
        }

        public RelayCommand CopyCommand
        {
            get
            {
                return _copyCommand ?? (_copyCommand =
                                     new RelayCommand(() =>
                                         {

                                             // Places the whole selection in the operation
                                             // service. Its CopiedObjects list is what
                                             // CanExecutePaste checks later, possibly from another
                                             // window that shares the service.
                                             _objectOperationService.Copy(SelectedObjects);
                                         }, CanExecuteCopy));
            }
        }

        private bool CanExecuteCopy()
        {
            if (SelectedObject == null)
            {
                return false;
            }
            // Copy is offered only while browsing Folder or SmartView. Every other smart folder
            // disables it.
            if (SmartFolder != SmartFolder.Folder && SmartFolder != SmartFolder.SmartView)
            {
                return false;
            }
            // Only the single focused object is checked against the unsupported types, using its
            // runtime type.
            var selectedObjectType = SelectedObject.GetType();
            var matchedType = _unsupportedTypeToCopy.Any(p => p.IsAssignableFrom(selectedObjectType));
            return !matchedType;
        }

        public RelayCommand PasteCommand
        {
            get
            {
                return _pasteCommand ?? (_pasteCommand =
                                      new RelayCommand(() =>
                                          {
                                              MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Paste), WindowId);
                                          }, CanExecutePaste
                                              ));
            }
        }

        private bool CanExecutePaste()
        {
            // Paste needs a Folder or SmartView view, a parent that is neither null, an
            // environment nor a RestProject, and copied objects from the parent's project.
            if (!(SmartFolder == SmartFolder.Folder || SmartFolder == SmartFolder.SmartView))
            {
                return false;
            }
            if (ParentBrowsingNode == null || ParentBrowsingNode is IWorkstationEnvironment)
            {
                return false;
            }
            if (_objectOperationService.CopiedObjects == null || _objectOperationService.CopiedObjects.Count == 0)
            {
                return false;
            }
            if (ParentBrowsingNode is RestProject)
            {
                return false;
            }
            // Only the first copied object's project is compared, using Equals. So pasting is
            // disabled when the clipboard came from a different project than the folder being
            // viewed.
            if (!ParentBrowsingNode.Project.Equals(_objectOperationService.CopiedObjects.First().Project))
            {
                return false;
            }
            return true;
        }

        public RelayCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand ?? (_selectAllCommand =
                                          new RelayCommand(() =>
                                          {
                                              MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.SelectAll), WindowId);

                                          }, CanExecuteSelectAll));
            }
        }

        private bool CanExecuteSelectAll()
        {
            // Enabled when something is already selected, or when the parent node is a container
            // with at least one child. A null Children count counts as empty.
            if (SelectedObjects?.Count > 0)
            {
                return true;
            }
            else if (_parentBrowsingNode is IRestContainer && (((IRestContainer)_parentBrowsingNode).Children?.Count > 0))
            {
                return true;
            }
            return false;
        }

        public RelayCommand DownloadToFileCommand
        {
            get
            {
                return _downloadToFileCommand ?? (_downloadToFileCommand =
                                               new RelayCommand(() =>
                                               {
                                                   // The selection is captured when the command runs,
                                                   // so the asynchronous save writes the object chosen
                                                   // at that moment even if the selection changes while
                                                   // the dialog is open.
                                                   var selectedObject = SelectedObject;
                                                   var msg =
                                                       new CreateSystemSaveFileDialogMessage(async selectedFile =>
                                                           await _browsingRestObjectService.SaveLocalFile(selectedObject, selectedFile.LocalPath, WindowId).RunModal(WindowId));
                                                   msg.OverwritePrompt = true;
                                                   msg.FileName = selectedObject.Name;
                                                   msg.Filter = "CallaVia File|*.evrelor";
                                                   msg.ParentWindowId = WindowId;//To specify the parent to show the dialog
                                                   msg.DefaultExt = "*.evrelor"; //Must be set to *.evrelor otherwise the selected ext for save is '.' - And the local browser is unable to list the file with this extension
                                                   MessengerInstance.Send(msg);
                                               },
                                               () => SelectedObject != null && (SelectedObject.WorkstationObjectType == ClientObjectType.Dossier || SelectedObject.WorkstationObjectType == ClientObjectType.LocalFile)));
            }
        }

        public RelayCommand<MenuDataItem> OpenContextSubmenuCommand
        {
            get
            {
                return _openContextSubmenuCommand ?? (_openContextSubmenuCommand =
                                        new RelayCommand<MenuDataItem>(p =>
                                        {
                                            BrowsingPanelContextMenus = _menuService.RefreshMenus(this, BrowsingPanelContextMenus);
                                            // The object menu comes from the per-type cache or the
                                            // multi-selection menu. RefreshMenus then updates the
                                            // items' states, and assigning the result raises
                                            // PropertyChanged.
                                            BrowsingObjectsContextMenus = _menuService.RefreshMenus(this, GetCurrentObjectContextMenu());
                                        }));
            }
        }

        public RelayCommand DisconnectRestEnvCommand
        {
            get
            {
                return _disconnectRestEnvCommand ?? (_disconnectRestEnvCommand =
                                       new RelayCommand(async () =>
                                           {
                                               // The command runs on every selected
                                               // RestEnvironment, including any that are already
                                               // disconnected. The environment service receives the
                                               // whole list.
                                               var envs = SelectedObjects?.Where(e => e is RestEnvironment).Cast<RestEnvironment>().ToList();
                                               await _envService.DisconnectFromEnvironment(envs);
                                           },
                                           () => (SelectedObjects?.Where(e => e is RestEnvironment && ((RestEnvironment)e).Status.CanBeDisconnected()))?.Count() > 0));
            }
        }

        public RelayCommand ConnectRestEnvCommand
        {
            get
            {
                return _connectRestEnvCommand ?? (_connectRestEnvCommand =
                                       new RelayCommand(async () =>
                                           {
                                               var envs = SelectedObjects?.Where(e => e is RestEnvironment).Cast<RestEnvironment>().ToList();
                                               await _envService.ConnectToEnvironment(envs, WindowId);
                                           },
                                           () => (SelectedObjects?.Where(e => e is RestEnvironment && !((RestEnvironment)e).Status.CanBeDisconnected()))?.Count() > 0));
            }
        }

        public RelayCommand RemoveEnvCommand
        {
            get
            {
                return _removeEnvCommand ?? (_removeEnvCommand =
                                       new RelayCommand(async () =>
                                           {
                                               // Only the first RestEnvironment in the selection is
                                               // removed, even when several are selected.
                                               var env = SelectedObjects.Where(e => e is RestEnvironment).Cast<RestEnvironment>().FirstOrDefault();
                                               await _envService.RemoveEnvironment(env);
                                           },
                                       () =>
                                           {
                                               if (SelectedObject != null &&
                                                    SelectedObject is RestEnvironment)
                                                   return true;
                                               return false;
                                           }));
            }
        }

        public RelayCommand UpdateProjectSelectionCommand
        {
            get
            {
                return _updateProjectSelectionCommand ?? (_updateProjectSelectionCommand =
                                       new RelayCommand(async () =>
                                           {
                                               var env = SelectedObject as RestEnvironment;
                                               await _envService.UpdateProjectSelection(WindowId, env);
                                           },
                                           () => { return SelectedObject != null && SelectedObject is RestEnvironment && ((RestEnvironment)SelectedObject).Status == ConnectionStatus.Connected; }));
            }
        }

        public RelayCommand ViewRelatedContentCommand
        {
            get
            {
                return _viewRelatedContentCommand ?? (_viewRelatedContentCommand =
                                                   new RelayCommand(() =>
                                                   {
                                                       // Opens the properties window for the single
                                                       // selected object, with the related-content tab
                                                       // selected first.
                                                       var msg = new CreatePropertiesWindowMessage(SelectedObject) { ParentWindowId = WindowId, TabControlSelectedValue = TabControlSelection.RelatedContentTab };
                                                       MessengerInstance.Send(msg);
                                                   }, CanViewRelatedContent));
            }
        }

        private bool CanViewRelatedContent()
        {
            return SelectedObject != null && SelectedObject.WorkstationObjectType == ClientObjectType.Dossier;
        }

        public RelayCommand OpenCommand
        {
            get
            {
                return _openCommand ?? (_openCommand =
                                     new RelayCommand(() =>
                                     {
                                         if (SelectedObject != null)
                                         {
                                             MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Open), WindowId);
                                         }
                                     },
                                                      () =>
                                                      {
                                                          // A CloudEnvironment is decided by its state alone
                                                          // and skips the type and permission checks below.
                                                          if (SelectedObject is CloudEnvironment env)
                                                              return CanConnect(env);
                                                          // Otherwise the object must exist, the window must
                                                          // allow Open, the object must not be a project or
                                                          // environment, and CanBeOpened must accept its type.
                                                          return SelectedObject != null &&
                                                                 IsOpenOperationAvailable &&
                                                                 !(SelectedObject is IWorkstationProject || SelectedObject is IWorkstationEnvironment) &&
                                                                 CanBeOpened(SelectedObject);
                                                      }));
            }
        }

        private bool CanConnect(CloudEnvironment env)
        {
            var state = env.EnvironmentState;
            // Running and Provisioning environments can be connected. Every other state disables
            // Open.
            return state == CloudEnvironmentState.Running || state == CloudEnvironmentState.Provisioning;
        }

        private bool CanBeOpened(IWorkstationObject wsObject)
        {
            // Documents, library shortcuts and local files always open. A dossier needs the Open
            // permission. Every other type is refused.
            switch (wsObject.WorkstationObjectType)
            {
                case ClientObjectType.ReportServicesDocument:
                case ClientObjectType.LibraryShortcut:
                case ClientObjectType.LocalFile:
                    return true;
                case ClientObjectType.Dossier:
                    return wsObject.CanPerformAction(PermissibleActions.Open);
                default:
                    return false;
            }
        }

        public RelayCommand OpenInPauseModeCommand
        {
            get
            {
                return _openInPauseModeCommand ?? (_openInPauseModeCommand =
                                                new RelayCommand(() =>
                                                {
                                                    MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.OpenInPauseMode), WindowId);
                                                }, CanExecutePauseMode));
            }
        }

        private bool CanExecutePauseMode()
        {
            // Only dossier objects qualify. Local files are always allowed, and others need the
            // OpenInPauseMode permission.
            return SelectedObject is IDossierObject &&
                   (SelectedObject is ILocalFileInfo || SelectedObject.CanPerformAction(PermissibleActions.OpenInPauseMode));
        }

        public RelayCommand CopyLinkCommand
        {
            get
            {
                return _copyLinkCommand ?? (_copyLinkCommand =
                    new RelayCommand(() =>
                    {
                        try
                        {
                            // A missing or empty publish link, or a selection that is not a
                            // shortcut, raises an exception that the catch below turns into the
                            // localized copy-failed popup.
                            var publishLink = (SelectedObject as RestLibraryShortcut)?.PublishLink;
                            if (string.IsNullOrEmpty(publishLink))
                            {
                                throw new ArgumentNullException(nameof(RestLibraryShortcut.PublishLink));
                            }
                            // The shared clipboard command may refuse the text, and in that case
                            // nothing is copied and no error is shown.
                            if (GlobalUICommands.CopyToClipboardCommand.CanExecute(publishLink))
                            {
                                GlobalUICommands.CopyToClipboardCommand.Execute(publishLink);
                            }
                        }
                        catch (Exception ex)
                        {
                            var errorString = string.Format(_localizedConstantsService.TRY_COPY_LINK_FAILED, SelectedObject?.Name);
                            MessageBoxHelpers.PopupErrorMessage(ex, errorString, WindowId, MessengerInstance);
                            return;
                        }
                    }, CanCopyLink));
            }
        }

        private bool CanCopyLink()
        {
            if (SelectedObject != null && SelectedObject is RestLibraryShortcut)
                return true;
            return false;
        }

        public RelayCommand CertifyCommand
        {
            get
            {
                return _certifyCommand ?? (_certifyCommand =
                                        new RelayCommand(async () =>
                                                        {
                                                            // Only the selected objects that pass the per-object
                                                            // check are certified. The sequence is deferred, so
                                                            // it is evaluated when the service enumerates it.
                                                            var selectedObjectsToCertify = SelectedObjects.Where(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, willBeCertified: true));
                                                            await _certifyRestObjectService.CertifyRestObjects(selectedObjectsToCertify, true, WindowId).RunModal(WindowId, MessengerInstance);
                                                        },
                                                        () => SelectedObjects.IsEmpty() == false && SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations
                                                              && SelectedObjects.Any(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, true))));
            }
        }

        public RelayCommand DecertifyCommand
        {
            get
            {
                return _decertifyCommand ?? (_decertifyCommand =
                                          new RelayCommand(async () =>
                                                          {
                                                              // Same flow as CertifyCommand, but the service is
                                                              // called with false to remove certification, and
                                                              // only from the eligible items.
                                                              var selectedObjectsToDecertify = SelectedObjects.Where(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, willBeCertified: false));
                                                              await _certifyRestObjectService.CertifyRestObjects(selectedObjectsToDecertify, false, WindowId).RunModal(WindowId, MessengerInstance);
                                                          },
                                                          () => SelectedObjects.IsEmpty() == false && SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations
                                                                && SelectedObjects.Any(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, false))));
            }
        }

        /// <summary>
        /// Returns true if the provided selectedObject has permission to certify or de-certify, given the State the caller wants it to change to
        /// </summary>
        private bool CanCertifyOrDecertifySingleObject(IWorkstationObject selectedObject, bool willBeCertified)
        {
            // The checks go in order: non-null, Certify permission, dossier type, and
            // IHasCertification. The result is true only when the current state differs from the
            // target. For example, a certified dossier gives false for certify and true for
            // decertify.
            if (selectedObject == null)
            {
                return false;
            }
            if (!selectedObject.CanPerformAction(PermissibleActions.Certify))
            {
                return false;
            }
            if (selectedObject.WorkstationObjectType != ClientObjectType.Dossier)
            {
                return false;
            }
            if ((selectedObject as IHasCertification) == null)
            {
                return false;
            }
            return (selectedObject as IHasCertification).CertificationObject.IsCertified != willBeCertified;
        }

        public RelayCommand ManageSecurityAccessCommand
        {
            get
            {
                return _manageSecurityAccessCommand ?? (_manageSecurityAccessCommand =
                                                     new RelayCommand(() =>
                                                     {
                                                         // Opens the properties window for the single
                                                         // selected object, with the security tab selected.
                                                         var msg = new CreatePropertiesWindowMessage(SelectedObject) { ParentWindowId = WindowId, TabControlSelectedValue = TabControlSelection.SecurityTab };
                                                         MessengerInstance.Send(msg);
                                                     },
                                                                   () => SelectedObject != null)); //Enable when only a single object selected

            }
        }

        public RelayCommand TreeViewConnectRestEnvCommand
        {
            get
            {
                return _treeViewConnectRestEnvCommand ?? (_treeViewConnectRestEnvCommand =
                                       new RelayCommand(async () =>
                                       {
                                           // Tree-view commands act on ParentBrowsingNode, the
                                           // environment node the menu was opened for, not on the
                                           // browsing selection.
                                           await _envService.ConnectToEnvironment(ParentBrowsingNode as RestEnvironment, WindowId);
                                       },
                                           () => { return (ParentBrowsingNode is RestEnvironment && !((RestEnvironment)ParentBrowsingNode).Status.CanBeDisconnected() && (SelectedObject == null || !IsSelectorDialog())); }));
            }
        }

        public RelayCommand TreeViewDisconnectRestEnvCommand
        {
            get
            {
                return _treeViewDisconnectRestEnvCommand ?? (_treeViewDisconnectRestEnvCommand =
                                       new RelayCommand(async () =>
                                       {
                                           await _envService.DisconnectFromEnvironment(ParentBrowsingNode as RestEnvironment);
                                       },
                                           () => { return (ParentBrowsingNode is RestEnvironment && ((RestEnvironment)ParentBrowsingNode).Status.CanBeDisconnected() && !IsSelectorDialog()); }));
            }
        }

        private bool IsSelectorDialog()
        {
            // The check is plain equality, not a flag test, so the context must be exactly one of
            // these two values.
            return WindowContext == OperationAuthorization.SaveFileDialogAuthorization || WindowContext == OperationAuthorization.InsertFileDialogAuthorization;
        }

        public RelayCommand RemoveFromLibraryCommand
        {
            get
            {
                return _removeFromLibraryCommand ?? (_removeFromLibraryCommand =
                                                  new RelayCommand(() =>
                                                  {
                                                      // No can-execute is given, so the command is always
                                                      // enabled. Whether removal applies is left to the
                                                      // window's handler.
                                                      MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.RemoveFromLibrary), WindowId);
                                                  }));
            }
        }

        /// <summary>
        /// Switches the browsing panel between smart mode and folder mode
        /// </summary>
        public RelayCommand<MenuDataItem> ViewModeCommand
        {
            get
            {
                return _viewModeCommand ?? (_viewModeCommand =
                                                 new RelayCommand<MenuDataItem>(menu =>
                                                 {
                                                     try
                                                     {
                                                         // Any Id other than ViewSmartMode selects folder
                                                         // mode. The setter broadcasts the change only when
                                                         // the mode actually differs.
                                                         ViewMode = menu.Id == MenuItems.ViewSmartMode ? ViewMode.SmartMode : ViewMode.FolderMode;
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         _logger.ErrorFormat("'{0}' isn't a acceptable view mode menu", ex, menu.ToString());
                                                     }
                                                 }));
            }
        }

        /// <summary>
        /// Changes the view mode of the browsing panel (Either as icon or as list)
        /// </summary>
        public RelayCommand<MenuDataItem> ViewStyleCommand
        {
            get
            {
                return _viewStyleCommand ?? (_viewStyleCommand =
                                                 new RelayCommand<MenuDataItem>(menu =>
                                                 {
                                                     try
                                                     {
                                                         // Any Id other than ViewAsIcons selects the list
                                                         // style. The ViewStyle setter sends the old and new
                                                         // styles to this window.
                                                         ViewStyle = menu.Id == MenuItems.ViewAsIcons ? ViewStyle.AsIcons : ViewStyle.AsList;
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         _logger.ErrorFormat("'{0}' isn't a acceptable view style menu", ex, menu.ToString());
                                                     }
                                                 }));
            }
        }

        /// <summary>
        /// Changes how items are arranged:
        ///  In SmartView by type
        ///  In Folder View by type or date
        /// </summary>
        public RelayCommand<MenuDataItem> ArrangeByCommand
        {
            get
            {
                return _arrangeByCommand ?? (_arrangeByCommand =
                                                 new RelayCommand<MenuDataItem>(menu =>
                                                 {
                                                     try
                                                     {
                                                         // SubKey must name an ArrangeBy member exactly,
                                                         // since Enum.Parse is case-sensitive here, or hold a
                                                         // numeric value. Otherwise Enum.Parse throws, the
                                                         // error is logged and the arrangement stays
                                                         // unchanged.
                                                         ArrangeBy = (ArrangeBy)Enum.Parse(typeof(ArrangeBy), menu.SubKey);
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         _logger.ErrorFormat("'{0}' isn't a acceptable arrange by menu", ex, menu.ToString());
                                                     }
                                                 }));
            }
        }

        /// <summary>
        /// Changes the sort order
        /// </summary>
        public RelayCommand<MenuDataItem> SortByCommand
        {
            get
            {
                return _sortByCommand ?? (_sortByCommand =
                                                 new RelayCommand<MenuDataItem>(menu =>
                                                 {
                                                     try
                                                     {
                                                         var sortBy = (SortBy)Enum.Parse(typeof(SortBy), menu.SubKey);
                                                         // Ascend and Descend only change the direction and
                                                         // keep the current sort field. Any other parsed
                                                         // value changes the field and keeps the direction.
                                                         if (sortBy == SortBy.Ascend || sortBy == SortBy.Descend)
                                                         {
                                                             IsAscending = sortBy == SortBy.Ascend;
                                                         }
                                                         else
                                                             SortBy = sortBy;
                                                     }
                                                     catch (Exception ex)
                                                     {
                                                         _logger.ErrorFormat("'{0}' isn't a acceptable sort by menu", ex, menu.ToString());
                                                     }
                                                 },
                                                 menu => _smartFolder != SmartFolder.GettingStarted)); //Disable menu items in Getting Started
            }
        }

        public RelayCommand DownloadRCommand
        {
            get
            {
                return _downloadRCommand ?? (_downloadRCommand = new RelayCommand(() =>
                    {
                        // Opens a fixed external URL constant in the system browser.
                        _openExternalWebBrowserService.OpenWebBrowser(ExternalUrls.DOWNLOAD_R_URL);
                    }));
            }
        }

        public RelayCommand OpenVizBuilderCommand
        {
            // Enabled when the desktop API reports that the visualization builder menu should be
            // shown. The new window message carries no parent window id.
            get { return _openVizBuilderCommand ?? (_openVizBuilderCommand = new RelayCommand(() => { MessengerInstance.Send(new CreateVizBuilderWindowMessage()); }, () => _desktopApi.showVisBuilderMenu())); }
        }

        public RelayCommand<MenuDataItem> BringFrontCommand
        {
            // The menu item's SubKey is used as the messenger token, so Focus reaches the window
            // registered under that id.
            get { return _bringFrontCommand ?? (_bringFrontCommand = new RelayCommand<MenuDataItem>(p => MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), p.SubKey))); }
        }

        public RelayCommand BringAllFrontCommand
        {
            // Unlike BringFrontCommand, this passes a fixed empty token instead of a menu item's
            // window id.
            get { return _bringAllFrontCommand ?? (_bringAllFrontCommand = new RelayCommand(() => MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), ""))); }
        }

        public RelayCommand AboutCommand
        {
            // The About window is opened with this window as its parent.
            get { return _aboutCommand ?? (_aboutCommand = new RelayCommand(() => { MessengerInstance.Send(new CreateAboutWindowMessage() { ParentWindowId = WindowId }); })); }
        }

        public RelayCommand OnlineHelpCommand
        {
            // The help helper receives the browser and globalization services.
            get { return _onlineHelpCommand ?? (_onlineHelpCommand = new RelayCommand(() => { HelpMenuHelper.DisplayOnlineHelp(_openExternalWebBrowserService, _globalizationService); })); }
        }

        public RelayCommand OnlinePrivacyCommand
        {
            get { return _onlinePrivacyCommand ?? (_onlinePrivacyCommand = new RelayCommand(() => { HelpMenuHelper.DisplayOnlinePrivacyPolicy(_openExternalWebBrowserService, _globalizationService); })); }
        }

        public RelayCommand OnlineDossierHelpCommand
        {
            get { return _onlineDossierHelpCommand ?? (_onlineDossierHelpCommand = new RelayCommand(() => { HelpMenuHelper.DisplayOnlineDossierHelp(_openExternalWebBrowserService, _globalizationService); })); }
        }

        /// <summary>
        /// Per-type cache of object context menus. An entry is built the first time that object
        /// type is right-clicked and reused afterwards.
        /// </summary>
        private Dictionary<ClientObjectType, List<MenuDataItem>> _objectContextMenus = new Dictionary<ClientObjectType, List<MenuDataItem>>();
        private List<MenuDataItem> _rootMenus;
        private IWorkstationObject _selectedObject;
        private List<IWorkstationObject> _selectedObjects;
        private DossierEditorWorkMode _workMode;

        private List<MenuDataItem> GetCurrentObjectContextMenu()
        {
            // With no single focused object, the menu depends on the whole selection and is not
            // cached.
            if (SelectedObject == null)
            {
                return GetMultiSelectedObjectsContextMenu(SelectedObjects);
            }

            List<MenuDataItem> menus;
            var clientType = SelectedObject.WorkstationObjectType;
            // On a cache miss, the builder is chosen by object type, and its result is stored
            // under that type for later lookups.
            _objectContextMenus.TryGetValue(clientType, out menus);
            if (menus == null)
            {
                switch (clientType)
                {
                    // Charts, datasets, grids and cubes share the special-objects menu builder.
                    // Each type is still cached under its own key.
                    case ClientObjectType.Chart:
                    case ClientObjectType.Dataset:
                    case ClientObjectType.Grid:
                    case ClientObjectType.Cube:
                        menus = _menuService.GetSpecialObjectsMenu(clientType);
                        break;

                    case ClientObjectType.RestEnvironment:
                        menus = _menuService.GetRestEnvironmentContextMenu(clientType);
                        break;

                    case ClientObjectType.LibraryShortcut:
                        menus = _menuService.GetLibraryContextMenu(clientType);
                        break;

                    case ClientObjectType.RestProject:
                    case ClientObjectType.LocalProject:
                        menus = _menuService.GetProjectsContextMenu(clientType);
                        break;

                    case ClientObjectType.LocalFile:
                        menus = _menuService.GetLocalFileContextMenu(clientType);
                        break;

                    default:
                        menus = _menuService.GetDefaultMenu(clientType);
                        break;
                }
                _objectContextMenus.Add(clientType, menus);
            }
            return menus;
        }

        private List<MenuDataItem> GetMultiSelectedObjectsContextMenu(List<IWorkstationObject> selectedObjects)
        {
            // A non-empty selection made only of environments gets the environment menu, built as
            // for RestEnvironment. Anything else, including an empty selection, gets the default
            // menu.
            if (!SelectedObjects.IsEmpty() && selectedObjects.All(obj => obj is IWorkstationEnvironment))
            {
                return _menuService.GetEnvironmentsDefaultContextMenu(ClientObjectType.RestEnvironment);
            }
            return _menuService.GetDefaultMenu(ClientObjectType.Default);
        }

        public List<PluginEnvironmentInformationDTO> PluginEnvironmentInformation
        {
            get { return _pluginEnvironmentInformation; }
            private set
            {
                // Compared by reference. SetPluginEnvironmentInfo always builds a new list, so
                // each successful lookup raises PropertyChanged.
                if (_pluginEnvironmentInformation == value) return;
                _pluginEnvironmentInformation = value;
                RaisePropertyChanged(nameof(PluginEnvironmentInformation));
            }
        }

    }
}
