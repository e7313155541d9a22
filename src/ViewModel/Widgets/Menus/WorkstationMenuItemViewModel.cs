/*
 * Backs the menu bar and the context menus of one window. It keeps its own copy of the window's
 * browsing state: view mode, smart folder, sort, arrangement, parent node and selection. It
 * exposes relay commands that are created on first use, and their can-execute checks read that
 * state. Initialize must run after construction: it seeds the state from a MainViewModelStatus,
 * builds the menus through a WorkstationMenuService, and subscribes to status, selection and
 * online messages. Local changes go out as MainViewModelStatusChangedMsg with this instance as
 * Sender, and incoming messages from that same sender are ignored, so neither side echoes the
 * other. Most commands only send a message tagged with WindowId for another part of the window to
 * act on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.View.Utils;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation_Integration;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    ///  This viewmodel is to bind all menu items
    /// </summary>
    public class WorkstationMenuItemViewModel : WorkstationViewModelBase, IWorkstationMenuItemViewModel
    {
        #region Constructor and Fields

        /// <summary>
        /// Services injected through the constructor and never reassigned afterwards. The command
        /// bodies and the can-execute checks below call them directly.
        /// </summary>
        private IEnvironmentService _envService;
        private IBroadcastOperationService _objectOperationService;
        private IPublishDossierService _publishDossierService;
        private IOpenWebBrowserService _openWebBrowserService;
        private ISettings _settings;
        private ICertifyRestObjectService _certifyRestObjectService;
        private IBrowsingRestObjectService _browsingRestObjectService;
        private IOnetierSingleInstance _desktopApi;
        private IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private IGlobalizationService _globalizationService;
        private ILocalizedConstantsService _localizedConstantsService;
        private WorkstationMenuService _menuService;
        private ICommandManagerService _commandManagerService;

        /// <summary>
        /// The environments reported as connected, kept to RestEnvironment instances and replaced
        /// by SetEnvironmentInfo. The field holds a deferred LINQ query, so each Any, IsEmpty or
        /// ToList runs the filter again over the source sequence. It is null when the source
        /// sequence passed in was null.
        /// </summary>
        private IEnumerable<RestEnvironment> _connectedEnvironments;

        /// <summary>
        /// Backing fields for IsOnline and HasConnected. Both start false until Initialize or an
        /// OnlineStatusChangeMsg sets them.
        /// </summary>
        private bool _isOnline = false;
        private bool _hasConnected = false;
        /// <summary>
        /// Top-level menu tree. Initialize builds it, and OpenTopSubmenuCommand replaces it each
        /// time a top menu opens.
        /// </summary>
        private List<MenuDataItem> _rootMenus = null;
        /// <summary>
        /// The node whose children are being browsed. Paste, select-all, the tree-view connect and
        /// disconnect commands and the environment tree menu read it.
        /// </summary>
        private IWorkstationObject _parentBrowsingNode;

        //Statuses which can be changed manually
        private ViewMode _viewMode;
        /// <summary>
        /// Holds the last smart folder chosen, and keeps it while folder mode is on. The
        /// SmartFolder getter falls back to it when the user leaves folder mode.
        /// </summary>
        private SmartFolder _smartFolder;
        /// <summary>
        /// These fields mirror the window status. HandleUIChangedMsg writes them directly, so
        /// receiving a change never causes a new broadcast.
        /// </summary>
        private ViewStyle _viewStyle;
        private ArrangeBy _arrangeBy;
        private SortBy _sortBy;
        private bool _isAscending;

        /// <summary>
        /// The single selected object and the full selection. The SelectedObjects getter creates an
        /// empty list on first read, so it never returns null.
        /// </summary>
        private IWorkstationObject _selectedObject;
        private List<IWorkstationObject> _selectedObjects = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkstationMenuItemViewModel(IEnvironmentService envService,
            IBroadcastOperationService objectOperationService,
            IPublishDossierService publishDossierService,
            IInfrastructureService infrastructureService,
            ICertifyRestObjectService certifyRestObjectService,
            IBrowsingRestObjectService browsingRestObjectService,
            IOnetierSingleInstance desktopApi,
            IOpenExternalWebBrowserService openExternalWebBrowserService,
            IGlobalizationService globalizationService,
            ILocalizedConstantsService localizedConstantsService,
            IWindowService windowService,
            IArrangeByService arrangeByService,
            ISortByService sortByService,
            IPluginManager pluginManager,
            ICommandManagerService commandManagerService)
        {
            // The messenger is set first because WorkstationMenuService, created at the end of the
            // constructor, receives MessengerInstance as an argument. It would otherwise get
            // whatever MessengerInstance held before this line.
            MessengerInstance = infrastructureService.Messenger;

            // properties are set directly over private backing fields to not trigger updates
            _envService = envService;
            _objectOperationService = objectOperationService;
            _publishDossierService = publishDossierService;
            // This browser service comes from the infrastructure bundle and is used only to open
            // the cloud manager URL. The separately injected _openExternalWebBrowserService serves
            // the download, help and share-link commands.
            _openWebBrowserService = infrastructureService.OpenExternalWebBrowserService;
            _settings = infrastructureService.Settings;
            _certifyRestObjectService = certifyRestObjectService;
            _browsingRestObjectService = browsingRestObjectService;
            _desktopApi = desktopApi;
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _globalizationService = globalizationService;
            _localizedConstantsService = localizedConstantsService;
            _commandManagerService = commandManagerService;

            // Read once here; the property has a private setter and is not changed again.
            IsDeveloperMode = infrastructureService.IsDeveloperMode;

            // Created last, once every field and MessengerInstance are in place. This instance is
            // passed to the service here and again on every RefreshMenus call below.
            _menuService = new WorkstationMenuService(this, localizedConstantsService, windowService, arrangeByService, sortByService, MessengerInstance, pluginManager);
        }

        /// <summary>
        /// Initializes the menu status and registers the message handlers
        /// </summary>
        /// <param name="mainViewModelStatus"></param>
        public void Initialize(MainViewModelStatus mainViewModelStatus)
        {
            // The earlier status registration is removed first, so calling Initialize again leaves
            // this instance with a single MainViewModelStatusChangedMsg handler.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);

            // The online state comes from the environment service, while HasConnected comes from
            // the window status. HasConnected's setter only ever moves from false to true.
            IsOnline = _envService.IsConnected();
            HasConnected = mainViewModelStatus.HasConnected;
            SetEnvironmentInfo(_envService.ConnectedEnvironments);

            // These values are written to fields rather than through their properties, because the
            // property setters would broadcast a status change back to the window that supplied
            // them.
            _sortBy = mainViewModelStatus.SortBy;
            _isAscending = mainViewModelStatus.IsAscending;
            _arrangeBy = mainViewModelStatus.ArrangeBy;
            _smartFolder = mainViewModelStatus.BrowseObjectKey;
            _parentBrowsingNode = mainViewModelStatus.ParentBrowsingNode;
            WindowContext = mainViewModelStatus.WindowContext;
            // The root menus are written to the field, so no RootMenus change notification is
            // raised while initializing.
            _rootMenus = _menuService.GetTopMenus();

            // The smart folder menus are fetched, passed through the plugin refresh, and stored.
            // This fills the field that the SmartFolderMenus getter would otherwise fill lazily
            // with the plain menus.
            _smartFolderMenus = _menuService.GetSmartFolderMenus();
            _smartFolderMenus = _menuService.RefreshPluginMenus(this, _smartFolderMenus);

            // The status and selection subscriptions use WindowId as their token, so only messages
            // sent with this window's token reach them. The online subscription has no token, so
            // it receives messages sent without a token.
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
            MessengerInstance.Register<BrowsingSelectionChangedMsg>(this, WindowId, HandleSelectionChanged);
            MessengerInstance.Register<OnlineStatusChangeMsg>(this, UpdateOnline);
        }


        /// <summary>
        /// Copied from the infrastructure service in the constructor. Only this class can set it.
        /// </summary>
        public bool IsDeveloperMode { get; private set; }

        #endregion

        #region Bound Fields/Properties

        //set the environment info for connect/disconnect logic
        private void SetEnvironmentInfo(IEnumerable<IWorkstationEnvironment> envs)
        {
            // The as-cast turns entries that are not RestEnvironment into null, and the Where
            // drops them; a null input leaves the field null. Example: two RestEnvironments and
            // one CloudEnvironment give a sequence of two items.
            _connectedEnvironments = envs?.Select(e => e as RestEnvironment).Where(e => e != null);

            // The plugin environment list is refreshed on every call, which includes every online
            // status change.
            SetPluginEnvironmentInfo();
        }

        private void SetPluginEnvironmentInfo()
        {
            // The lookup runs on a thread-pool task that is not awaited. SetEnvironmentInfo
            // therefore returns before PluginEnvironmentInformation changes, and the change
            // notification is raised from the background thread.
            Task.Run(async () =>
            {
                try
                {
                    // Only the RestEnvironment values of the returned map are kept.
                    IReadOnlyDictionary<string, IWorkstationEnvironment> envs = await _envService.GetEnvironments(ConnectionStatus.Disconnected);
                    List<RestEnvironment> restEnvironments = envs.Values.OfType<RestEnvironment>().ToList();
                    // An empty result leaves the previous PluginEnvironmentInformation in place
                    // instead of clearing it.
                    if (restEnvironments.IsEmpty() == false)
                    {
                        PluginEnvironmentInformation = new List<PluginEnvironmentInformationDTO>(
                            restEnvironments.Select(e => new PluginEnvironmentInformationDTO(e)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the lookup is logged and not rethrown, so the previous plugin
                    // list stays.
                    _logger.Error("Can't retrieve environments list ", ex);
                }
            });
        }

        /// <summary>
        /// Handles OnlineStatusChangeMsg. Going offline sets IsOnline to false but cannot reset
        /// HasConnected, because that setter ignores changes once it is true. The connected
        /// environments are replaced with the ones the message carries.
        /// </summary>
        private void UpdateOnline(OnlineStatusChangeMsg onlineStatusMsg)
        {
            IsOnline = onlineStatusMsg.IsOnline;
            HasConnected = onlineStatusMsg.IsOnline;
            SetEnvironmentInfo(onlineStatusMsg.ConnectedEnvironments);
        }

        // parent window context
        public OperationAuthorization WindowContext { get; private set; }

        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            private set
            {
                // A change notification is raised only when the value actually differs.
                if (_isOnline != value)
                {
                    _isOnline = value;
                    RaisePropertyChanged(nameof(IsOnline));
                }
            }
        }

        /// <summary>
        /// This marks if user has connected before.  Use to help control first time help flags
        /// </summary>
        public bool HasConnected
        {
            get
            {
                return _hasConnected;
            }
            private set
            {
                // Acts as a one-way latch. Example: from false, setting true stores it and
                // notifies. A later false differs from true but fails the inner check, so
                // _hasConnected stays true and nothing is raised.
                if (_hasConnected != value)
                {
                    // only switch Connected Status from false to true and from there never switch back
                    if (_hasConnected == false)
                    {
                        _hasConnected = value;
                        RaisePropertyChanged(nameof(HasConnected));
                    }
                }
            }
        }

        /// <summary>
        /// Update Selected Object
        /// </summary>
        /// <param name="msg"></param>
        private void HandleSelectionChanged(BrowsingSelectionChangedMsg msg)
        {
            // The order matters. The SelectedObject setter clears whatever list SelectedObjects
            // holds and adds the new object; the next line then swaps in the message's own list,
            // so the final selection is the message's list. Each setter also raises can-execute
            // changes on a different set of commands.
            SelectedObject = msg.SelectedObject;
            SelectedObjects = msg.SelectedObjects;
        }

        /// <summary>
        /// Processes UI status change messages
        /// </summary>
        /// <param name="msg"></param>
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Messages this instance sent itself are dropped, so a local change is not applied
            // twice. A null message is ignored as well.
            if (msg == null || msg.Sender == this)
            {
                return;
            }

            // Most cases write backing fields directly, so handling a change never sends a new
            // MainViewModelStatusChangedMsg.
            switch (msg.ChangedUIElement)
            {
                // Handling single UI element change
                case ChangedStatusElement.ViewStyle:
                    _viewStyle = (ViewStyle)msg.NewValue;
                    break;
                case ChangedStatusElement.ArrangeBy:
                    _arrangeBy = (ArrangeBy)msg.NewValue;
                    break;
                case ChangedStatusElement.SortBy:
                    // The SortBy payload carries both the column and the direction, so one message
                    // updates both fields.
                    SortByOrder sortByOrder = (SortByOrder)msg.NewValue;
                    _sortBy = sortByOrder.Sort;
                    _isAscending = sortByOrder.IsAscending;
                    break;
                case ChangedStatusElement.SmartFolder:
                    // The smart folder goes through its property because that setter also switches
                    // between folder mode and smart mode. The setter sends no message.
                    SmartFolder = (SmartFolder)msg.NewValue;
                    break;
                case ChangedStatusElement.ParentBrowsingNode:
                    _parentBrowsingNode = msg.NewValue as IWorkstationObject;
                    break;
                // Handling multiple UI element or entire UI change
                case ChangedStatusElement.MultipleUI:
                    // MultipleUI carries a whole MainViewModelStatus and refreshes every mirrored
                    // value at once. The smart folder again goes through its mode-switching
                    // setter.
                    MainViewModelStatus uiConfig = msg.NewValue as MainViewModelStatus;
                    _viewStyle = uiConfig.ViewStyle;
                    SmartFolder = uiConfig.BrowseObjectKey;
                    _arrangeBy = uiConfig.ArrangeBy;
                    _sortBy = uiConfig.SortBy;
                    _isAscending = uiConfig.IsAscending;
                    _parentBrowsingNode = uiConfig.ParentBrowsingNode;
                    break;
                // Status info and search changes hold no state that the menus mirror, so they are
                // ignored.
                case ChangedStatusElement.StatusInfo:
                case ChangedStatusElement.SearchBy:
                default:
                    break;
            }
        }

        /// <summary>
        /// Root Menus
        /// </summary>
        public List<MenuDataItem> RootMenus
        {
            get
            {
                return _rootMenus;
            }
            // A notification is raised on every set, even when the same list is assigned again. A
            // refresh that returns the list it was given therefore still notifies bindings.
            set
            {
                _rootMenus = value;
                RaisePropertyChanged(nameof(RootMenus));
            }
        }

        /// <summary>
        /// ParentBrowsingNode
        /// </summary>
        public IWorkstationObject ParentBrowsingNode
        {
            get
            {
                return _parentBrowsingNode;
            }
            // Unlike the other status properties, this setter neither raises PropertyChanged nor
            // broadcasts a message.
            set
            {
                _parentBrowsingNode = value;
            }
        }

        /// <summary>
        /// ViewMode
        /// </summary>
        public ViewMode ViewMode
        {
            get
            {
                return _viewMode;
            }
            set
            {
                // A mode change is broadcast as a SmartFolder change, with its new value read from
                // the SmartFolder getter after _viewMode is updated. Example: switching to
                // FolderMode sends SmartFolder.Folder; switching back to SmartMode sends the
                // remembered _smartFolder, such as Dossiers.
                if (_viewMode != value)
                {
                    _viewMode = value;
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, null, SmartFolder) { Sender = this }, WindowId);
                }
            }
        }

        /// <summary>
        /// Simple viewmode flag
        /// </summary>
        public bool IsFolderMode
        {
            get
            {
                return ViewMode == ViewMode.FolderMode;
            }
            set
            {
                // This parses as (ViewMode == FolderMode) != value, so the field is written only
                // when the requested mode differs. The field is written directly, so no message is
                // sent from here.
                if (ViewMode == ViewMode.FolderMode != value)
                {
                    _viewMode = value ? ViewMode.FolderMode : ViewMode.SmartMode;
                }
            }
        }

        /// <summary>
        /// SmartFolder
        /// </summary>
        public SmartFolder SmartFolder
        {
            get
            {
                // While folder mode is on, the getter reports Folder whatever _smartFolder holds.
                return IsFolderMode ? SmartFolder.Folder : _smartFolder;
            }
            set
            {
                // Example: setting Dossiers stores it and leaves folder mode. Setting Folder then
                // enters folder mode without touching _smartFolder, so the getter returns Folder,
                // and the next switch to smart mode restores Dossiers.
                if (value != SmartFolder.Folder)
                {
                    _smartFolder = value;
                    IsFolderMode = false;
                }
                else
                {
                    IsFolderMode = true;
                }
            }
        }

        /// <summary>
        /// Flag of viewstyle is asIcon
        /// </summary>
        public ViewStyle ViewStyle
        {
            get
            {
                return _viewStyle;
            }
            set
            {
                // The broadcast carries both the old and the new style, so it is sent before the
                // field is overwritten. Sender is this instance, so HandleUIChangedMsg ignores the
                // echo.
                if (value != _viewStyle)
                {
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ViewStyle, _viewStyle, value) { Sender = this }, WindowId);
                    _viewStyle = value;
                }
            }
        }

        /// <summary>
        /// ArrangeBy
        /// </summary>
        public ArrangeBy ArrangeBy
        {
            get
            {
                return _arrangeBy;
            }
            set
            {
                // Same pattern as ViewStyle: the old and new arrangement are sent first, then the
                // field is updated.
                if (_arrangeBy != value)
                {
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ArrangeBy, _arrangeBy, value) { Sender = this }, WindowId);
                    _arrangeBy = value;
                }
            }
        }

        /// <summary>
        /// SortBy
        /// </summary>
        public SortBy SortBy
        {
            get
            {
                return _sortBy;
            }
            set
            {
                // The old value is null, and the new value pairs the requested column with the
                // current direction. Example: with IsAscending true, setting a new column sends
                // SortByOrder(newColumn, true).
                if (_sortBy != value)
                {
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, null, new SortByOrder(value, IsAscending)) { Sender = this }, WindowId);
                    _sortBy = value;
                }
            }
        }

        /// <summary>
        /// AscendFlag
        /// </summary>
        public bool IsAscending
        {
            get
            {
                return _isAscending;
            }
            set
            {
                // A direction change is reported under the same SortBy element, pairing the
                // current column with the new direction.
                if (_isAscending != value)
                {
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, null, new SortByOrder(SortBy, value)) { Sender = this }, WindowId);
                    _isAscending = value;
                }
            }
        }

        /// <summary>
        /// Selected Restobject
        /// </summary>
        public IWorkstationObject SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                // Assigning the object already selected does nothing: the list is not changed and
                // no can-execute notification is raised.
                if (_selectedObject == value)
                {
                    return;
                }

                _selectedObject = value;
                // The selection list is cleared and refilled in place. Afterwards SelectedObjects
                // holds exactly the new object, or nothing when the value is null.
                SelectedObjects.Clear();
                if (value != null)
                {
                    SelectedObjects.Add(value);
                }
                // Only these four commands are told here to re-query can-execute. Those tied to
                // the whole selection are notified by the SelectedObjects setter when the list is
                // replaced.
                EditEnvCommand.RaiseCanExecuteChanged();
                DeleteUserOrGroupCommand.RaiseCanExecuteChanged();
                EditUserCommand.RaiseCanExecuteChanged();
                EditUserGroupCommand.RaiseCanExecuteChanged();
            }
        }

        public List<IWorkstationObject> SelectedObjects
        {
            // The list is created on first read, so callers never see null. The ?. checks on
            // SelectedObjects elsewhere in this class therefore never short-circuit.
            get { return _selectedObjects ?? (_selectedObjects = new List<IWorkstationObject>()); }
            // Replacing the list raises can-execute changes for the environment connect,
            // disconnect, edit and remove commands, which all read the full selection.
            set
            {
                _selectedObjects = value;
                DisconnectRestEnvCommand.RaiseCanExecuteChanged();
                ConnectRestEnvCommand.RaiseCanExecuteChanged();
                EditEnvCommand.RaiseCanExecuteChanged();
                RemoveEnvCommand.RaiseCanExecuteChanged();
            }
        }

        private OperationAuthorization _operationAuthorization;
        /// <summary>
        /// Flags that disable operations in this window. The open, copy-to and move-to checks test
        /// it with HasFlag, and setting it raises no notification.
        /// </summary>
        public OperationAuthorization OperationAuthorization
        {
            get
            {
                return _operationAuthorization;
            }
            set
            {
                _operationAuthorization = value;
            }
        }

        /// <summary>
        /// Not cached. Each read asks the environment service, so the sign-in and sign-out commands
        /// follow the current cloud sign-in state.
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                return _envService.IsSignedInCloud();
            }
        }

        #endregion

        #region Bound Commands

        /// <summary>
        /// Edit env command
        /// </summary>
        private RelayCommand _editEnvCommand = null;
        /// <summary>
        /// Each command in this class is created on the first read of its property and kept in its
        /// backing field, so every binding shares one instance and one can-execute delegate.
        /// </summary>
        public RelayCommand EditEnvCommand
        {
            get
            {
                return _editEnvCommand ?? (_editEnvCommand = new RelayCommand(
                                                                () => //Execute
                                                                {
                                                                    // Opens the connection dialog for the selected
                                                                    // environment, with a completion callback that does
                                                                    // nothing.
                                                                    CreateConnectionWindowMessage msg = new CreateConnectionWindowMessage(SelectedObject as RestEnvironment, environment =>
                                                                    {

                                                                    });
                                                                    MessengerInstance.Send(msg);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Editing is offered only for a RestEnvironment
                                                                    // whose connection status is not maintenance mode.
                                                                    if (SelectedObject != null && SelectedObject is RestEnvironment)
                                                                    {
                                                                        var status = SelectedObject.GetConnectionStatus();
                                                                        if (status != ConnectionStatus.MaintenanceMode)
                                                                        {
                                                                            return true;
                                                                        }
                                                                    }
                                                                    return false;
                                                                }
                                                                ));
            }
        }


        /// <summary>
        /// Add environment command
        /// </summary>
        private RelayCommand _addEnvCommand = null;
        public RelayCommand AddEnvCommand
        {
            get
            {
                // Opens the same connection dialog with no environment, for adding a new one. Its
                // callback is empty.
                return _addEnvCommand ?? (_addEnvCommand = new RelayCommand(() =>
                {
                    CreateConnectionWindowMessage msg = new CreateConnectionWindowMessage(environment => { });
                    MessengerInstance.Send(msg);
                }
                ));
            }
        }


        private RelayCommand _newApplicationCommand = null;
        public RelayCommand NewApplicationCommand
        {
            get
            {
                // The execute delegate is async, so RelayCommand starts it without awaiting it.
                // The environment map is fetched before the request for a new main window is sent
                // with it.
                return _newApplicationCommand ?? (_newApplicationCommand = new RelayCommand(async () =>
                {
                    IReadOnlyDictionary<string, IWorkstationEnvironment> environmentCache = await _envService.GetEnvironments(ConnectionStatus.Disconnected);
                    MessengerInstance.Send(new CreateMainWindowMessage(environmentCache));
                }
                ));
            }
        }

        private RelayCommand _newDossierCommand = null;
        public RelayCommand NewDossierCommand
        {
            get
            {
                return _newDossierCommand ?? (_newDossierCommand = new RelayCommand(() =>
                {
                    // The editor window is parented to this window through ParentWindowId, and its
                    // created-object callback is empty.
                    MessengerInstance.Send(new CreateDataObjectEditorWindowMessage(newObject => { })
                    {
                        ParentWindowId = WindowId
                    });
                }
                ));
            }
        }

        private RelayCommand _createHyperCardCommand = null;
        public RelayCommand CreateHyperCardCommand
        {
            get
            {
                return _createHyperCardCommand ?? (_createHyperCardCommand = new RelayCommand(async () =>
                {
                    // A list copy of the connected environments is passed, so the helper works on
                    // the set that was connected when it started.
                    await HyperCardHelpers.CreateNewHyperCard(WindowId, _connectedEnvironments.ToList(), MessengerInstance);
                }, CanCreateHyperCard));
            }
        }

        /// <summary>
        /// True only when at least one connected environment reports an API status that supports
        /// cards. A null environment or a null ApiStatus counts as unsupported through the
        /// null-conditional chain and the == true test.
        /// </summary>
        private bool CanCreateHyperCard()
        {
            return !_connectedEnvironments.IsEmpty()
                && _connectedEnvironments.Any(e =>
                    e?.ApiStatus?.IsCardsVersionSupported() == true);
        }

        private RelayCommand _createApplicationCommand = null;
        public RelayCommand CreateApplicationCommand
        {
            get
            {
                // Enabled when any connected environment permits creating applications. A null
                // _connectedEnvironments yields false through the ?? fallback.
                return _createApplicationCommand ?? (_createApplicationCommand = new RelayCommand(() =>
                {
                    MessengerInstance.Send(new CreateNewApplicationDialogMessage());
                },
                () => _connectedEnvironments?.Any(e => e.CanPerformAction(PermissibleActions.CreateApplication)) ?? false
                ));
            }
        }

        private RelayCommand _openDossierFileCommand = null;
        public RelayCommand OpenDossierFileCommand
        {
            get
            {
                return _openDossierFileCommand ?? (_openDossierFileCommand = new RelayCommand(() =>
                {
                    // The open-file dialog calls back with the chosen file. The file is wrapped as
                    // a LocalFileInfo under the local project and opened as a dossier in this
                    // window, and CheckFileExists makes the dialog refuse paths that do not exist.
                    CreateSystemOpenFileDialogMessage openFileDialogMessage =
                        new CreateSystemOpenFileDialogMessage(selectedEVRELORFile => DataEditorHelpers.OpenDossier(
                            new LocalFileInfo(
                                LocalDataObjectHelper.GetLocalProject(),
                                selectedEVRELORFile.LocalPath), WindowId, MessengerInstance))
                        { CheckFileExists = true, Filter = "CallaVia File|*.evrelor", ParentWindowId = WindowId };

                    MessengerInstance.Send(openFileDialogMessage);
                }
                ));
            }
        }

        /// <summary>
        /// New folder command
        /// </summary>
        private RelayCommand _newFolderCommand = null;
        public RelayCommand NewFolderCommand
        {
            get
            {
                return _newFolderCommand ?? (_newFolderCommand = new RelayCommand(
                                                    () => //Execute
                                                    {
                                                        // No folder is created here; the action is sent with
                                                        // this window's token for the browsing side to
                                                        // handle.
                                                        MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.NewFolder), WindowId);
                                                    }
                                                    ));
            }
        }

        /// <summary>
        /// New folder from selected objects command
        /// </summary>
        private RelayCommand _newFolderCommandFromSelected = null;
        public RelayCommand NewFolderFromSelectedCommand
        {
            get
            {
                return _newFolderCommandFromSelected ?? (_newFolderCommandFromSelected = new RelayCommand(
                                                    () => //Execute
                                                    {
                                                        MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.NewFolderFromSelected), WindowId);
                                                    },
                                                    () => //Can Execute
                                                    {
                                                        // Enabled as soon as at least one object is
                                                        // selected.
                                                        return SelectedObjects?.Any() ?? false;
                                                    }
                                                    ));
            }
        }

        /// <summary>
        /// GetInfo command for workstation object
        /// </summary>
        private RelayCommand _getInfoCommand = null;
        public RelayCommand GetInfoCommand
        {
            get
            {
                return _getInfoCommand ?? (_getInfoCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            MessengerInstance.Send(new CreatePropertiesWindowMessage(SelectedObjects) { ParentWindowId = WindowId });
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            // Enabled for one object up to
                                                            // Constants.MAX_OBJECTS_OPEN_PROPERTY objects, and
                                                            // every one must pass CanExecuteSingleGetInfo. A
                                                            // single ineligible object disables the whole
                                                            // command.
                                                            return !SelectedObjects.IsEmpty() &&
                                                                SelectedObjects.Count <= Constants.MAX_OBJECTS_OPEN_PROPERTY &&
                                                                SelectedObjects.All(selectedObject => CanExecuteSingleGetInfo(selectedObject));
                                                        }
                                                        ));
            }
        }

        /// <summary>
        /// A security role needs the manage-security-role permission. Any other object only has to
        /// be non-null and not a LocalProject or RestLibraryShortcut. Example: two dossiers plus
        /// one library shortcut fail the All check in GetInfoCommand.
        /// </summary>
        private bool CanExecuteSingleGetInfo(IWorkstationObject selectedObject)
        {
            if (selectedObject is RestSecurityRole)
            {
                return CanExecuteSecurityRole(selectedObject);
            }

            return selectedObject != null &&
                !(selectedObject is LocalProject) &&
                !(selectedObject is RestLibraryShortcut);
        }

        /// <summary>
        /// Manage security access, special for access command
        /// </summary>
        private RelayCommand _manageSecurityAccessCommand = null;
        public RelayCommand ManageSecurityAccessCommand
        {
            get
            {
                return _manageSecurityAccessCommand ?? (_manageSecurityAccessCommand = new RelayCommand(
                                                                    () => //Execute
                                                                    {
                                                                        // Opens the properties window for the single
                                                                        // selected object, with the security tab chosen.
                                                                        MessengerInstance.Send(new CreatePropertiesWindowMessage(SelectedObject)
                                                                        {
                                                                            ParentWindowId = WindowId,
                                                                            TabControlSelectedValue = TabControlSelection.SecurityTab
                                                                        });
                                                                    },
                                                                    () => //Can Execute
                                                                    {
                                                                        return SelectedObject != null;
                                                                    }
                                                                    ));
            }
        }

        /// <summary>
        /// Save file to local
        /// </summary>
        private RelayCommand _downloadToFileCommand = null;
        public RelayCommand DownloadToFileCommand
        {
            get
            {
                return _downloadToFileCommand ?? (_downloadToFileCommand = new RelayCommand(
                                                            () => //Execute
                                                            {
                                                                // The selection is captured before the dialog opens.
                                                                // The save callback then writes the object that was
                                                                // selected at click time, even if the selection
                                                                // changes while the dialog is open.
                                                                IWorkstationObject selectedObject = SelectedObject;

                                                                // The callback awaits SaveLocalFile under RunModal
                                                                // for this window. The dialog suggests the object's
                                                                // name as the file name and asks before overwriting.
                                                                CreateSystemSaveFileDialogMessage saveFileDialogMessage =
                                                                    new CreateSystemSaveFileDialogMessage(async (selectedEVRELORFile) =>
                                                                    {
                                                                        await _browsingRestObjectService.SaveLocalFile(selectedObject, selectedEVRELORFile.LocalPath, WindowId)
                                                                            .RunModal(WindowId);
                                                                    })
                                                                    { OverwritePrompt = true, FileName = selectedObject.Name, Filter = "CallaVia File|*.evrelor", ParentWindowId = WindowId, DefaultExt = "*.evrelor" };

                                                                MessengerInstance.Send(saveFileDialogMessage);
                                                            },
                                            () => //Can Execute
                                            {
                                                // Only dossiers and local files can be saved to
                                                // disk.
                                                return SelectedObject != null && (SelectedObject.WorkstationObjectType == ClientObjectType.Dossier ||
                                                                                  SelectedObject.WorkstationObjectType == ClientObjectType.LocalFile);
                                            }
                                ));
            }
        }

        /// <summary>
        /// Open command
        /// </summary>
        private RelayCommand _openCommand = null;
        public RelayCommand OpenCommand
        {
            get
            {
                return _openCommand ?? (_openCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // The selection is checked again at execute time, so
                                                            // nothing is sent when no object is selected.
                                                            if (SelectedObject != null)
                                                            {
                                                                MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Open), WindowId);
                                                            }
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            // A cloud environment is judged by CanConnect. Any
                                                            // other object must be non-null, allowed by
                                                            // OperationAuthorization, not a project or
                                                            // environment, and of a type that CanBeOpened
                                                            // accepts.
                                                            return SelectedObject is CloudEnvironment ?
                                                                CanConnect(SelectedObject as CloudEnvironment) :
                                                                SelectedObject != null && IsOpenOperationAvailable && !(SelectedObject is IWorkstationProject) && !(SelectedObject is IWorkstationEnvironment) && CanBeOpened(SelectedObject);
                                                        }
                                                        ));


            }
        }


        /// <summary>
        /// Only running or provisioning cloud environments count as openable; every other state
        /// returns false.
        /// </summary>
        private bool CanConnect(CloudEnvironment env)
        {
            switch (env.EnvironmentState)
            {
                case CloudEnvironmentState.Running:
                case CloudEnvironmentState.Provisioning:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A dossier also needs the Open permission. Local files, report services documents and
        /// library shortcuts open without a permission check, and every other type is refused.
        /// </summary>
        private bool CanBeOpened(IWorkstationObject wsObject)
        {
            switch (wsObject.WorkstationObjectType)
            {
                case ClientObjectType.Dossier:
                    return wsObject.CanPerformAction(PermissibleActions.Open);
                case ClientObjectType.LocalFile:
                    return true;
                case ClientObjectType.ReportServicesDocument:
                    return true;
                case ClientObjectType.LibraryShortcut:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Open command
        /// </summary>
        private RelayCommand _openInPauseModeCommand = null;
        public RelayCommand OpenInPauseModeCommand
        {
            get
            {
                return _openInPauseModeCommand ?? (_openInPauseModeCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.OpenInPauseMode), WindowId);
                                                        },
                                                        CanExecutePauseMode
                                                        ));
            }
        }

        /// <summary>
        /// Pause mode needs a dossier object that is either a local file, which skips the
        /// permission check, or carries the OpenInPauseMode permission.
        /// </summary>
        private bool CanExecutePauseMode()
        {
            return SelectedObject is IDossierObject && (SelectedObject is ILocalFileInfo || SelectedObject.CanPerformAction(PermissibleActions.OpenInPauseMode));
        }

        private RelayCommand _deleteCommand = null;
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(
                                                () => //Execute
                                                {
                                                    // The receiver of this action performs the deletion;
                                                    // CanExecuteDeleteOperation decides when it is
                                                    // offered.
                                                    MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Delete), WindowId);
                                                },
                                                CanExecuteDeleteOperation
                                                ));
            }
        }

        #region User Management command

        private RelayCommand _deleteUsersCommand = null;
        public RelayCommand DeleteUsersCommand
        {
            get
            {
                return _deleteUsersCommand ?? (_deleteUsersCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // The receiver deletes the whole selection.
                                                            // Can-execute requires one object up to
                                                            // Constants.MaxObjectsSupportedForOperations
                                                            // objects, each of them deletable.
                                                            MessengerInstance.Send(new GenericMessage<UserManagementObjectAction>(UserManagementObjectAction.DeleteUsers), WindowId);
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            return !SelectedObjects.IsEmpty() &&
                                                                SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations &&
                                                                SelectedObjects.All(selectedObject => CanDeleteUserOrGroup(selectedObject));
                                                        }
                                                        ));
            }
        }

        private RelayCommand _deleteUserOrGroupCommand = null;
        public RelayCommand DeleteUserOrGroupCommand
        {
            get
            {
                return _deleteUserOrGroupCommand ?? (_deleteUserOrGroupCommand = new RelayCommand(
                                                                () => //Execute
                                                                {
                                                                    // The action is chosen by type: a RestUser is
                                                                    // deleted as a user, and any other object that
                                                                    // passed CanDeleteUserOrGroup is deleted as a group.
                                                                    UserManagementObjectAction action = SelectedObject is RestUser ?
                                                                                                            UserManagementObjectAction.DeleteUser :
                                                                                                            UserManagementObjectAction.DeleteGroup;

                                                                    MessengerInstance.Send(new GenericMessage<UserManagementObjectAction>(action), WindowId);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    return CanDeleteUserOrGroup(SelectedObject);
                                                                }
                                                                ));
            }
        }

        /// <summary>
        /// Delete user or group command can execute
        /// </summary>
        /// <param name="selectedObject"></param>
        /// <returns></returns>
        private bool CanDeleteUserOrGroup(IWorkstationObject selectedObject)
        {
            // Only users or groups the current user may manage are candidates. A candidate is
            // still refused when its id is the everyone group, the administrator user or the owner
            // of its own environment. Example: a user whose id equals the environment owner's id
            // returns false even with the permission.
            if (CanExecuteUser(selectedObject) || CanExecuteUserGroup(selectedObject))
            {
                string selectedObjectId = selectedObject.Id;
                // When the environment is not a RestEnvironment or has no owner, the third
                // comparison is made against null.
                if (selectedObjectId == UserManagementConstants.EVERYONE_GROUP_ID || selectedObjectId == UserManagementConstants.ADMINISTRATOR_USER_ID ||
                    selectedObjectId == ((selectedObject.GetEnvironment()) as RestEnvironment)?.Owner?.Id)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Each of these three checks combines a null test, a type test and the matching
        /// permission.
        /// </summary>
        private bool CanExecuteUser(IWorkstationObject selectedObject)
        {
            return selectedObject != null && selectedObject is RestUser && selectedObject.CanPerformAction(PermissibleActions.ManageUserAndGroup);
        }

        private bool CanExecuteUserGroup(IWorkstationObject selectedObject)
        {
            return selectedObject != null && selectedObject is RestUserGroup && selectedObject.CanPerformAction(PermissibleActions.ManageUserAndGroup);
        }

        private bool CanExecuteSecurityRole(IWorkstationObject selectedObject)
        {
            return selectedObject != null && selectedObject is RestSecurityRole && selectedObject.CanPerformAction(PermissibleActions.ManageSecurityRole);
        }

        #endregion

        /// <summary>
        /// if the operation can be executed.
        /// The requirement mostly is that the selected object is an instance of RestObject (including RestProject), and the status is set to connected
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteSingleRestObjectOperation()
        {
            // Don't enable rename when none is selected
            if (SelectedObject == null)
            {
                return false;
            }

            // Don't allow Rename when "My Personal Objects" is selected.  
            // BrowsingTreeViewModel.ExecuteFakeRenameObject is called when "My Personal Objects" is picked.
            // This method alters User.MyPersonalObjects.RestObject.Name so the name is updated when the rename program is called
            // That work has to be done in BrowsingTreeViewModel since the RestObject.Name is updated in the LocalObjectToRepresent property
            // by the time we enter this method, the RestObject name has already been updated causing Rename to fail.
            // Returning false here, lets the Rename program run.  
            if (SelectedObjects.Any(element => element is RestMyPersonalObjectFolder))
            {
                return false;
            }

            // User Management has it's own rename
            if (SmartFolder == SmartFolder.MyLibrary || SmartFolder == SmartFolder.UserManagement)
            {
                return false;
            }

            // Don't allow rename to happen on environments or projects.
            //Right now we've been allowing static Environments and Projects to appear in favorites but we don't allow them to be selectable to be acted on
            if (SelectedObject is IWorkstationEnvironment || SelectedObject is IWorkstationProject)
            {
                return false;
            }

            // Enables rename under the circumstances before
            if (SelectedObject is RestObject)
            {
                // A RestObject qualifies only when its project's environment is known and not
                // disconnected. A missing project or environment is treated as disconnected
                // through the ?? fallback.
                return (SelectedObject.Project?.Environment?.Status ?? ConnectionStatus.Disconnected) != ConnectionStatus.Disconnected;
            }

            return false;
        }

        /// <summary>
        /// Whether the delete operation can be executed on the selected objects
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteDeleteOperation()
        {

            //699474, don't enable delete when no selection
            if (SelectedObjects.IsEmpty())
            {
                return false;
            }

            //699474, don't enable delete when "My Personal Objects" is selected.
            if (SelectedObjects.Any(element => element is RestMyPersonalObjectFolder ||
                                               element is IWorkstationEnvironment ||
                                               element is IWorkstationProject))
            {
                // Environments, projects or the personal objects folder anywhere in the selection
                // block deletion, even when the other items could be deleted.
                return false;
            }

            // User Management has it's own delete
            if (SmartFolder == SmartFolder.MyLibrary || SmartFolder == SmartFolder.UserManagement)
            {
                return false;
            }

            // Disable delete when objects contains any non RestObjects.  Also disallow deleting huge numbers of objects.
            return SelectedObjects.All(element => element is RestObject) && !(SelectedObjects.Count > Constants.MaxObjectsSupportedForOperations);
        }

        /// <summary>
        /// Rename command
        /// </summary>
        private RelayCommand _renameCommand = null;
        public RelayCommand RenameCommand
        {
            get
            {
                return _renameCommand ?? (_renameCommand = new RelayCommand(
                                                    () => //Execute
                                                    {
                                                        if (SelectedObject != null)
                                                        {
                                                            // The receiver of this action performs the rename;
                                                            // CanExecuteSingleRestObjectOperation decides
                                                            // availability.
                                                            MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Rename), WindowId);
                                                        }
                                                    },
                                                    CanExecuteSingleRestObjectOperation
                                                    ));
            }
        }

        /// <summary>
        /// Shared check for copy-to and move-to. The argument is the flag that disables the
        /// operation, so its presence in OperationAuthorization returns false. The selection must
        /// not be empty or contain the personal objects folder. The environments, library and
        /// plugin smart folders are refused. Every case that reaches the end needs
        /// AreChangesSupported to be true for all selected objects.
        /// </summary>
        private bool CanExecuteToCommand(OperationAuthorization operationAuthorization)
        {
            if (OperationAuthorization.HasFlag(operationAuthorization))
            {
                return false;
            }

            if (SelectedObjects?.Count == 0 || SelectedObjects?.Any(element => element is RestMyPersonalObjectFolder) == true)
            {
                return false;
            }

            switch (SmartFolder)
            {
                case SmartFolder.Dossiers:
                case SmartFolder.Reports:
                case SmartFolder.Documents:
                case SmartFolder.Datasets:
                case SmartFolder.HyperCards:
                case SmartFolder.Scripts:
                    // In object-type smart folders the selection must also stay within the count
                    // limit and within one project. Example: in Dossiers, three objects from two
                    // projects fail AreSelectedObjectsInSameProject and disable the command.
                    if (SelectedObjects?.Count > Constants.MaxObjectsSupportedForOperations || !AreSelectedObjectsInSameProject)
                    {
                        return false;
                    }
                    break;

                case SmartFolder.Environments:
                case SmartFolder.MyLibrary:
                case SmartFolder.PluginContent:
                    return false;
            }

            // Folder mode and smart folders not listed above skip straight to this check.
            return SelectedObjects?.All(p => p.AreChangesSupported()) == true;
        }

        /// <summary>
        /// Copy To command
        /// </summary>
        private RelayCommand _copyToCommand = null;
        public RelayCommand CopyToCommand
        {
            get
            {
                return _copyToCommand ?? (_copyToCommand = new RelayCommand(
                                                    () => //Execute
                                                    {
                                                        MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.CopyTo), WindowId);
                                                    },
                                                    () => //Can Execute
                                                    {
                                                        // Disabled when the window's authorization carries
                                                        // CopyToOperationDisabled.
                                                        return CanExecuteToCommand(OperationAuthorization.CopyToOperationDisabled);
                                                    }
                                                    ));
            }
        }

        /// <summary>
        /// Move To command
        /// </summary>
        private RelayCommand _moveToCommand = null;
        public RelayCommand MoveToCommand
        {
            get
            {
                return _moveToCommand ?? (_moveToCommand = new RelayCommand(
                                                    () => //Execute
                                                    {
                                                        MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.MoveTo), WindowId);
                                                    },
                                                    () => //Can Execute
                                                    {
                                                        // Disabled when the window's authorization carries
                                                        // MoveToOperationDisabled.
                                                        return CanExecuteToCommand(OperationAuthorization.MoveToOperationDisabled);
                                                    }
                                                    ));
            }
        }

        /// <summary>
        /// Close window command
        /// </summary>
        private RelayCommand _closeWindowCommand = null;
        public RelayCommand CloseWindowCommand
        {
            get
            {
                return _closeWindowCommand ?? (_closeWindowCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // Sent with this window's token, so only the window
                                                            // that owns this menu closes.
                                                            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                                                        }));
            }
        }

        /// <summary>
        /// Close application command
        /// </summary>
        private RelayCommand _closeApplicationCommand = null;
        public RelayCommand CloseApplicationCommand
        {
            get
            {
                return _closeApplicationCommand ?? (_closeApplicationCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // Shuts down the whole WPF application, not just
                                                            // this window.
                                                            Application.Current.Shutdown();
                                                        }));
            }
        }

        #region Copy, Paste, Select

        private RelayCommand _copyCommand = null;
        public RelayCommand CopyCommand
        {
            get
            {
                return _copyCommand ?? (_copyCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // The copy service receives the whole selection;
                                                            // CanExecutePaste later reads its CopiedObjects.
                                                            _objectOperationService.Copy(SelectedObjects);
                                                        },
                                                        CanExecuteCopy));
            }
        }

        /// <summary>
        /// Types that cannot be copied. They are matched with IsAssignableFrom, so subclasses and
        /// implementations of these types are excluded as well.
        /// </summary>
        private List<Type> _unsupportedTypeToCopy = new List<Type>
        {
            typeof(IWorkstationEnvironment), typeof(IWorkstationProject), typeof(ILocalFileInfo), typeof(RestMyPersonalObjectFolder)
        };

        /// <summary>
        /// Eligibility is judged from the single SelectedObject and the current smart folder, and
        /// copying is offered only in folder mode or plugin content. Example: a dataset selected in
        /// folder mode passes unless its runtime type derives from or implements one of the listed
        /// types.
        /// </summary>
        private bool CanExecuteCopy()
        {
            if (SelectedObject == null)
            {
                return false;
            }

            // We cannot copy from the favorites (ie. any SmartFolder which is not SmartFolder.Folder)
            if (SmartFolder != SmartFolder.Folder && SmartFolder != SmartFolder.PluginContent)
            {
                return false;
            }

            // The object's runtime type is tested, not the declared IWorkstationObject type.
            Type type = SelectedObject.GetType();

            return !_unsupportedTypeToCopy.Any(p => p.IsAssignableFrom(type));
        }

        private RelayCommand _pasteCommand = null;
        public RelayCommand PasteCommand
        {
            get
            {
                return _pasteCommand ?? (_pasteCommand = new RelayCommand(
                    () => //Execute
                    {
                        MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.Paste), WindowId);
                    },
                    CanExecutePaste
                    ));
            }
        }
        /// <summary>
        /// The checks run in this order so that CopiedObjects.First() in the project comparison is
        /// reached only after the count check has confirmed at least one copied object. The final
        /// true leaves the detailed checks to the paste operation itself.
        /// </summary>
        private bool CanExecutePaste()
        {
            // We cannot paste from the favorites (ie. any SmartFolder which is not SmartFolder.Folder)
            if (SmartFolder != SmartFolder.Folder && SmartFolder != SmartFolder.PluginContent)
            {
                return false;
            }

            // A parent browsing node must be selected
            if (ParentBrowsingNode == null)
            {
                return false;
            }

            // Cannot paste inside an environment
            if (ParentBrowsingNode is IWorkstationEnvironment)
            {
                return false;
            }

            // There must be objects to copy
            if (!(_objectOperationService.CopiedObjects?.Count > 0))
            {
                // A null CopiedObjects makes the lifted comparison false, so it is treated like an
                // empty list.
                return false;
            }

            // Cannot paste at the project level. Projects cannot be copied
            if (ParentBrowsingNode is RestProject)
            {
                return false;
            }

            // Can only paste if we are within the same projects
            if (!ParentBrowsingNode.Project.Equals(_objectOperationService.CopiedObjects.First().Project))
            {
                return false;
            }

            //Set the menu option to true and let the copy/paste operation evaluate it at operation time.
            return true;
        }

        /// <summary>
        /// Select all command
        /// </summary>
        private RelayCommand _selectAllCommand = null;
        public RelayCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.SelectAll), WindowId);
                                                        },
                                                        CanExecuteSelectAll));
            }
        }

        /// <summary>
        /// When there are no selected objects, select all is only possible when there are children to select
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteSelectAll()
        {
            //User Mgmt panel - there is no select all.
            if (SmartFolder == SmartFolder.UserManagement)
            {
                return false;
            }

            // If there are already selected objects, select all can happen
            if (SelectedObjects?.Count > 0)
            {
                // An existing selection is enough for select-all.
                return true;
            }

            // When there is not objects selected, there are children to select in the parent browsing node
            if (_parentBrowsingNode is IRestContainer container && container.Children?.Count > 0)
            {
                // The parent must be an IRestContainer with a non-empty child list; a null
                // Children list counts as having no children.
                return true;
            }

            return false;
        }
        #endregion

        #region View Menu Command

        /// <summary>
        /// ViewMode Command
        /// </summary>
        private RelayCommand<MenuDataItem> _viewModeCommand = null;
        public RelayCommand<MenuDataItem> ViewModeCommand
        {
            get
            {
                return _viewModeCommand ?? (_viewModeCommand = new RelayCommand<MenuDataItem>(
                                                        (menu) => //Execute
                                                        {
                                                            try
                                                            {
                                                                // Any menu item other than the smart-mode item
                                                                // selects folder mode. The ViewMode setter then
                                                                // broadcasts the change, and any failure is logged
                                                                // with the item's text.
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
        /// ViewStyle Command
        /// </summary>
        private RelayCommand<MenuDataItem> _viewStyleCommand = null;
        public RelayCommand<MenuDataItem> ViewStyleCommand
        {
            get
            {
                return _viewStyleCommand ?? (_viewStyleCommand = new RelayCommand<MenuDataItem>(
                                                        (menu) => //Execute
                                                        {
                                                            try
                                                            {
                                                                // Any item other than ViewAsIcons selects list view.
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
        /// ArrangeBy Command
        /// </summary>
        private RelayCommand<MenuDataItem> _arrangeByCommand = null;
        public RelayCommand<MenuDataItem> ArrangeByCommand
        {
            get
            {
                return _arrangeByCommand ?? (_arrangeByCommand = new RelayCommand<MenuDataItem>(
                                                        (menu) => //Execute
                                                        {
                                                            try
                                                            {
                                                                // The menu item's SubKey must spell an ArrangeBy
                                                                // member. Otherwise Enum.Parse throws, the catch
                                                                // logs it, and the arrangement stays unchanged.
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
        /// SortBy Command
        /// </summary>
        private RelayCommand<MenuDataItem> _sortByCommand = null;
        public RelayCommand<MenuDataItem> SortByCommand
        {
            get
            {
                return _sortByCommand ?? (_sortByCommand = new RelayCommand<MenuDataItem>(
                                                        (menu) => //Execute
                                                        {
                                                            try
                                                            {
                                                                // Ascend and Descend only change the direction; any
                                                                // other parsed value changes the column and keeps
                                                                // the direction. Example: SubKey "Descend" sets
                                                                // IsAscending false and leaves SortBy as it was.
                                                                SortBy sortBy = (SortBy)Enum.Parse(typeof(SortBy), menu.SubKey);
                                                                if (sortBy == SortBy.Ascend || sortBy == SortBy.Descend)
                                                                {
                                                                    IsAscending = (sortBy == SortBy.Ascend);
                                                                }
                                                                else
                                                                {
                                                                    SortBy = sortBy;
                                                                }

                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                _logger.ErrorFormat("'{0}' isn't a acceptable sort by menu", ex, menu.ToString());
                                                            }
                                                        },
                                                        (menu) => //Can Execute
                                                        {
                                                            // Tests the _smartFolder field rather than the
                                                            // SmartFolder property, so in folder mode the check
                                                            // uses the last smart folder chosen.
                                                            return (_smartFolder != SmartFolder.GettingStarted);
                                                        }
                                                        ));
            }
        }

        #endregion

        #region Tools Menu Command

        private RelayCommand _downloadRCommand = null;

        /// <summary>
        /// Command for opening R download web page (<see cref="Workstation.ViewModel.Utils.ExternalUrls.DOWNLOAD_R_URL"/>).
        /// </summary>
        public RelayCommand DownloadRCommand
        {
            get
            {
                // The trailing false is the keepTargetAlive argument of MvvmLight's RelayCommand.
                // No can-execute delegate is given, so the command is always enabled.
                return this._downloadRCommand ?? (this._downloadRCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                _openExternalWebBrowserService.OpenWebBrowser(ExternalUrls.DOWNLOAD_R_URL, false);
                                            }, false));
            }
        }

        #endregion

        #region Tools Viz Builder

        private RelayCommand _openVizBuilderCommand = null;
        public RelayCommand OpenVizBuilderCommand
        {
            get
            {
                return _openVizBuilderCommand ?? (_openVizBuilderCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                MessengerInstance.Send(new CreateVizBuilderWindowMessage());
                                            },
                                            () => //Can Execute
                                            {
                                                // The desktop API decides availability each time
                                                // can-execute is queried.
                                                return _desktopApi.showVisBuilderMenu();
                                            },
                                            false));
            }
        }

        #endregion

        #region Window Menu Command

        /// <summary>
        /// Bring Front Command
        /// </summary>
        private RelayCommand<MenuDataItem> _bringFrontCommand = null;
        public RelayCommand<MenuDataItem> BringFrontCommand
        {
            get
            {
                return _bringFrontCommand ?? (_bringFrontCommand = new RelayCommand<MenuDataItem>(
                                                        (p) => //Execute
                                                        {
                                                            // The focus request uses the menu item's SubKey as
                                                            // its token, so only a recipient registered under
                                                            // that token receives it.
                                                            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), p.SubKey);
                                                        },
                                                        false));
            }
        }

        /// <summary>
        /// Window All Front Command
        /// </summary>
        private RelayCommand _bringAllFrontCommand = null;
        public RelayCommand BringAllFrontCommand
        {
            get
            {
                return _bringAllFrontCommand ?? (_bringAllFrontCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // Uses the empty string as the token, so it reaches
                                                            // recipients registered with that token rather than
                                                            // one specific window id.
                                                            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), string.Empty);
                                                        },
                                                        false));
            }
        }

        #endregion

        #region Help Menu Command

        /// <summary>
        /// About command
        /// </summary>
        private RelayCommand _aboutCommand = null;
        public RelayCommand AboutCommand
        {
            get
            {
                return _aboutCommand ?? (_aboutCommand = new RelayCommand(
                                                        () =>
                                                        {
                                                            MessengerInstance.Send(new CreateAboutWindowMessage()
                                                            {
                                                                ParentWindowId = WindowId
                                                            });
                                                        },
                                                        false));
            }
        }

        /// <summary>
        /// Online Help Command
        /// </summary>
        private RelayCommand _onlineHelpCommand = null;
        public RelayCommand OnlineHelpCommand
        {
            get
            {
                return _onlineHelpCommand ?? (_onlineHelpCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                            // The help pages open through the external browser
                                            // service, with the globalization service passed along
                                            // to the helper.
                                            HelpMenuHelper.DisplayOnlineHelp(_openExternalWebBrowserService, _globalizationService);
                                            }));
            }
        }

        /// <summary>
        /// Privacy Command
        /// </summary>
        private RelayCommand _onlinePrivacyCommand = null;
        public RelayCommand OnlinePrivacyCommand
        {
            get
            {
                return _onlinePrivacyCommand ?? (_onlinePrivacyCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                HelpMenuHelper.DisplayOnlinePrivacyPolicy(_openExternalWebBrowserService, _globalizationService);
                                            }));
            }
        }

        /// <summary>
        /// Online Dossier Help Command
        /// </summary>
        private RelayCommand _onlineDossierHelpCommand = null;
        public RelayCommand OnlineDossierHelpCommand
        {
            get
            {
                return _onlineDossierHelpCommand ?? (_onlineDossierHelpCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                HelpMenuHelper.DisplayOnlineDossierHelp(_openExternalWebBrowserService, _globalizationService);
                                            }));
            }
        }

        #endregion

        #region Topology v1 Start Service Menu Commands

        /// <summary>
        /// Set by OpenTopologyContextSubmenuCommand when a topology node's menu opens. The start
        /// and stop commands read it, so that command must run first for them to act on the right
        /// service.
        /// </summary>
        private ConsulTopologyService _selectedTopologyService;

        /// <summary>
        /// Start service Command
        /// </summary>
        private RelayCommand _startServiceCommand;
        public RelayCommand StartServiceCommand
        {
            get
            {
                return _startServiceCommand ?? (_startServiceCommand = new RelayCommand(
                                            () =>
                                            {
                                                // Sends the operation and the remembered service to
                                                // this window. It is enabled only when a service is
                                                // remembered and that service reports it can be
                                                // started.
                                                MessengerInstance.Send(new TopologyServiceOperationMessage(TopologyServiceOperation.Start, _selectedTopologyService), WindowId);
                                            },
                                            () => _selectedTopologyService != null && _selectedTopologyService.CanBeStarted
                                            ));
            }
        }

        /// <summary>
        /// Stop service Command
        /// </summary>
        private RelayCommand _stopServiceCommand;
        public RelayCommand StopServiceCommand
        {
            get
            {
                return _stopServiceCommand ?? (_stopServiceCommand = new RelayCommand(
                                            () =>
                                            {
                                                MessengerInstance.Send(new TopologyServiceOperationMessage(TopologyServiceOperation.Stop, _selectedTopologyService), WindowId);
                                            },
                                            () => _selectedTopologyService != null && _selectedTopologyService.CanBeStopped));
            }
        }

        #endregion

        #region Sub-menu on open commands

        /// <summary>
        /// Open Top Submenu Command
        /// </summary>
        private RelayCommand<MenuDataItem> _openTopSubmenuCommand = null;
        public RelayCommand<MenuDataItem> OpenTopSubmenuCommand
        {
            get
            {
                return _openTopSubmenuCommand ?? (_openTopSubmenuCommand = new RelayCommand<MenuDataItem>(
                                                                (p) => //Execute
                                                                {
                                                                    // Opening a top-level menu rebuilds it through the
                                                                    // menu service from the current list, and the
                                                                    // RootMenus setter then notifies bindings.
                                                                    RootMenus = _menuService.RefreshMenus(this, RootMenus);
                                                                },
                                                                false));
            }
        }

        /// <summary>
        /// Open Context submenu command
        /// </summary>
        private RelayCommand<MenuDataItem> _openContextSubmenuCommand = null;

        public RelayCommand<MenuDataItem> OpenContextSubmenuCommand
        {
            get
            {
                return _openContextSubmenuCommand ?? (_openContextSubmenuCommand = new RelayCommand<MenuDataItem>(
                           (p) => //Execute
                           {
                               // Both the panel menu and the object menu are refreshed when the
                               // menu opens. The object menu starts from the cached per-type
                               // template chosen by GetCurrentObjectContextMenu.
                               BrowsingPanelContextMenus = _menuService.RefreshMenus(this, BrowsingPanelContextMenus);
                               BrowsingObjectsContextMenus = _menuService.RefreshMenus(this, GetCurrentObjectContextMenu());
                           },
                           false));
            }
        }

        /// <summary>
        /// User Management Context submenu command
        /// </summary>
        private RelayCommand<MenuDataItem> _openUserManagementContextSubmenuCommand = null;
        public RelayCommand<MenuDataItem> OpenUserManagementContextSubmenuCommand
        {
            get
            {
                return _openUserManagementContextSubmenuCommand ?? (_openUserManagementContextSubmenuCommand = new RelayCommand<MenuDataItem>(
                            (p) => //Execute
                            {
                                // Rebuilds the user management menu from the template for the
                                // current selection each time the menu opens.
                                UserManagementObjectContextMenus = _menuService.RefreshMenus(this, GetCurrentObjectContextMenu());
                            },
                            false));
            }
        }

        /// <summary>
        /// Env Menu command
        /// </summary>
        private RelayCommand<MenuDataItem> _openEnvMenuCommand = null;
        public RelayCommand<MenuDataItem> OpenEnvMenuCommand
        {
            get
            {
                return _openEnvMenuCommand ?? (_openEnvMenuCommand = new RelayCommand<MenuDataItem>(
                            (p) => //Execute
                            {
                                // The tree view menu is chosen by the parent node's object type,
                                // which is passed as null when no parent node is set.
                                EnvTreeViewObjectContextMenus = _menuService.RefreshMenus(this, _menuService.GetTreeViewContextMenu(ParentBrowsingNode?.WorkstationObjectType));
                            },
                            false));
            }
        }

        /// <summary>
        /// Service Context submenu command
        /// </summary>
        private RelayCommand<ConsulTopologyService> _openTopologyContextSubmenuCommand = null;

        public RelayCommand<ConsulTopologyService> OpenTopologyContextSubmenuCommand
        {
            get
            {
                return _openTopologyContextSubmenuCommand ?? (_openTopologyContextSubmenuCommand = new RelayCommand<ConsulTopologyService>(
                           (p) => //Execute
                           {
                               // The service is remembered before the refresh, so the refreshed
                               // start and stop items are evaluated against it.
                               _selectedTopologyService = p;
                               TopologyNodeContextMenus = _menuService.RefreshMenus(this, TopologyNodeContextMenus);
                           },
                           false));
            }
        }

        private RelayCommand _signInCommand = null;
        public RelayCommand SignInCommand
        {
            get
            {
                return _signInCommand ?? (_signInCommand = new RelayCommand(
                    () =>  // execute
                    {
                        // The receiver performs the sign-in; each of the two commands is enabled
                        // only in the opposite sign-in state.
                        GenericMessage<CloudEnvironmentAction> actionMsg = new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignIn);
                        MessengerInstance.Send(actionMsg, WindowId);
                    },
                    () => // can execute
                    {
                        return IsSignedIn == false;
                    }
                    ));
            }
        }

        private RelayCommand _signOutCommand = null;
        public RelayCommand SignOutCommand
        {
            get
            {
                return _signOutCommand ?? (_signOutCommand = new RelayCommand(
                    () =>  // execute
                    {
                        var actionMsg = new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignOut);
                        MessengerInstance.Send(actionMsg, WindowId);
                    },
                    () => // can execute
                    {
                        return IsSignedIn;
                    }
                    ));
            }
        }

        #endregion
        #region Cloud environment commands

        private RelayCommand _startCloudEnvCommand = null;
        public RelayCommand StartCloudEnvCommand
        {
            get
            {
                return _startCloudEnvCommand ?? (_startCloudEnvCommand = new RelayCommand(
                            async () =>
                            {
                                // The state change runs under RunModal for this window, and any
                                // failure is shown as an error message naming the selected object.
                                try
                                {
                                    // start SelectedObject
                                    await _envService.ManageCloudEnvironmentStatus(SelectedObject as CloudEnvironment, CloudEnvironmentAction.Start).RunModal(WindowId, MessengerInstance);
                                }
                                catch (Exception ex)
                                {
                                    string errorMessage = string.Format(_localizedConstantsService.START_SECURITY_CLOUD_FAILED, SelectedObject.Name);
                                    MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
                                }
                            },
                            () => IsSelectedEnvironmentInExpectedState(CloudEnvironmentState.Stopped)));
            }
        }

        private RelayCommand _restartCloudEnvCommand = null;
        public RelayCommand RestartCloudEnvCommand
        {
            get
            {
                return _restartCloudEnvCommand ?? (_restartCloudEnvCommand = new RelayCommand(
                            async () =>
                            {
                                // Restart and stop are offered only for a running cloud
                                // environment, start only for a stopped one.
                                try
                                {
                                    // re-start SelectedObject
                                    await _envService.ManageCloudEnvironmentStatus(SelectedObject as CloudEnvironment, CloudEnvironmentAction.Restart).RunModal(WindowId, MessengerInstance);
                                }
                                catch (Exception ex)
                                {
                                    string errorMessage = string.Format(_localizedConstantsService.RESTART_SECURITY_CLOUD_FAILED, SelectedObject.Name);
                                    MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
                                }
                            },
                            () => IsSelectedEnvironmentInExpectedState(CloudEnvironmentState.Running)));
            }
        }

        private RelayCommand _stopCloudEnvCommand = null;
        public RelayCommand StopCloudEnvCommand
        {
            get
            {
                return _stopCloudEnvCommand ?? (_stopCloudEnvCommand = new RelayCommand(
                            async () =>
                            {
                                try
                                {
                                    // stop SelectedObject
                                    await _envService.ManageCloudEnvironmentStatus(SelectedObject as CloudEnvironment, CloudEnvironmentAction.Stop).RunModal(WindowId, MessengerInstance);
                                }
                                catch (Exception ex)
                                {
                                    string errorMessage = string.Format(_localizedConstantsService.STOP_SECURITY_CLOUD_FAILED, SelectedObject.Name);
                                    MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
                                }
                            },
                            () => IsSelectedEnvironmentInExpectedState(CloudEnvironmentState.Running)));
            }
        }

        private RelayCommand _terminateCloudEnvCommand = null;
        public RelayCommand TerminateCloudEnvCommand
        {
            get
            {
                return _terminateCloudEnvCommand ?? (_terminateCloudEnvCommand = new RelayCommand(
                            () =>  // execute
                            {
                                // The environment is captured before the confirmation appears, so
                                // the terminate callback acts on it even if the selection changes.
                                // Nothing happens unless the user confirms.
                                CloudEnvironment cloudEnv = SelectedObject as CloudEnvironment;
                                string message = string.Format(_localizedConstantsService.TerminateCloudConfirmation, cloudEnv.Name);
                                Action confirmedAction = async () => await TerminateCloudEnvironment(cloudEnv);
                                MessageBoxHelpers.PopupConfirmation(message, WindowId, confirmedAction, null, MessengerInstance);
                            },
                            CanTerminateSelectedCloudEnvironment)); // can execute
            }
        }

        /// <summary>
        /// Runs only from the confirmation callback; a failure is reported using the captured
        /// environment's name.
        /// </summary>
        private async Task TerminateCloudEnvironment(CloudEnvironment cloudEnvironment)
        {
            try
            {
                // terminate SelectedObject
                await _envService.ManageCloudEnvironmentStatus(cloudEnvironment, CloudEnvironmentAction.Terminate)
                                 .RunModal(WindowId, MessengerInstance);
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format(_localizedConstantsService.TERMINATE_SECURITY_CLOUD_FAILED, cloudEnvironment.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, errorMessage, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// False for anything that is not a CloudEnvironment, including no selection at all.
        /// </summary>
        private bool IsSelectedEnvironmentInExpectedState(CloudEnvironmentState expectedState)
        {
            CloudEnvironment cloudEnv = SelectedObject as CloudEnvironment;
            return cloudEnv != null && cloudEnv.EnvironmentState == expectedState;
        }

        /// <summary>
        /// Termination is allowed from the stopped or the expired state.
        /// </summary>
        private bool CanTerminateSelectedCloudEnvironment()
        {
            return IsSelectedEnvironmentInExpectedState(CloudEnvironmentState.Stopped) || IsSelectedEnvironmentInExpectedState(CloudEnvironmentState.Expired);
        }

        private RelayCommand _cloudEnvManageCommand = null;
        public RelayCommand CloudEnvManageCommand
        {
            get
            {
                return _cloudEnvManageCommand ?? (_cloudEnvManageCommand = new RelayCommand(
                    () => //Execute
                    {
                        // A missing CloudManager setting makes the null-conditional pass a null
                        // URL to the browser service.
                        string myHostURL = _settings.CloudManager?.ServerURL;
                        _openWebBrowserService.OpenWebBrowser(myHostURL, true, WindowId);
                    },
                    () => // Can execute
                    {
                        // Enabled only when the selection is non-empty and every selected object
                        // is a cloud environment.
                        return !SelectedObjects.IsEmpty() && SelectedObjects.All(selectedObject => selectedObject is CloudEnvironment);
                    }));
            }
        }

        #endregion
        #region Context Menus

        /// <summary>
        /// Context menus for node of connectivity browsing tree view
        /// </summary>
        private List<MenuDataItem> _topologyNodeContextMenus = null;
        public List<MenuDataItem> TopologyNodeContextMenus
        {
            get
            {
                // Built by the menu service on first read, and replaced later by
                // OpenTopologyContextSubmenuCommand.
                return _topologyNodeContextMenus ?? (_topologyNodeContextMenus = _menuService.GetTopologyServiceMenus());
            }
            private set
            {
                _topologyNodeContextMenus = value;
                RaisePropertyChanged(nameof(TopologyNodeContextMenus));
            }
        }


        /// <summary>
        /// Context menus to be bound to context menu of corresponding panels
        /// </summary>
        private List<MenuDataItem> _browsingPanelContextMenus = null;
        public List<MenuDataItem> BrowsingPanelContextMenus
        {
            get
            {
                // Built by the menu service on first read, and replaced each time
                // OpenContextSubmenuCommand runs.
                return _browsingPanelContextMenus ?? (_browsingPanelContextMenus = _menuService.GetPanelContextMenu());
            }
            set
            {
                _browsingPanelContextMenus = value;
                RaisePropertyChanged(nameof(BrowsingPanelContextMenus));
            }
        }

        /// <summary>
        /// Context menus to be bound to context menu of corresponding panels
        /// </summary>
        private List<MenuDataItem> _browsingObjectsContextMenus;

        /// <summary>
        /// Context menus for browsing objects
        /// </summary>
        public List<MenuDataItem> BrowsingObjectsContextMenus
        {
            get
            {
                return _browsingObjectsContextMenus;
            }
            private set
            {
                _browsingObjectsContextMenus = value;
                RaisePropertyChanged(nameof(BrowsingObjectsContextMenus));
            }
        }

        /// <summary>
        /// Cache of context menu templates keyed by object type. Each type is built once by the
        /// menu service and reused after that.
        /// </summary>
        private Dictionary<ClientObjectType, List<MenuDataItem>> _objectContextMenus = new Dictionary<ClientObjectType, List<MenuDataItem>>();

        /// <summary>
        /// Get the context menu for the currently selected object
        /// </summary>
        /// <returns></returns>
        private List<MenuDataItem> GetCurrentObjectContextMenu()
        {
            if (SelectedObject == null)
            {
                // With no single selected object, the menu is chosen from the whole selection.
                return GetMultiSelectObjectsContextMenu(this.SelectedObjects);
            }

            ClientObjectType objectType = SelectedObject.WorkstationObjectType;

            // On a miss, TryGetValue leaves menus null, which triggers the build below.
            _objectContextMenus.TryGetValue(objectType, out var menus);
            if (menus == null)
            {
                switch (objectType)
                {
                    case ClientObjectType.RestEnvironment:
                        // Each type-specific menu is requested with its own type; types without a
                        // case get the default menu.
                        menus = _menuService.GetRestEnvironmentContextMenu(objectType);
                        break;

                    case ClientObjectType.CloudEnvironment:
                        menus = _menuService.GetCloudEnvironmentContextMenu(objectType);
                        break;

                    case ClientObjectType.LibraryShortcut:
                        menus = _menuService.GetLibraryContextMenu(objectType);
                        break;

                    case ClientObjectType.LocalFile:
                        menus = _menuService.GetLocalFileContextMenu(objectType);
                        break;

                    case ClientObjectType.LocalProject:
                    case ClientObjectType.RestProject:
                        menus = _menuService.GetProjectsContextMenu(objectType);
                        break;

                    case ClientObjectType.User:
                        menus = _menuService.GetUserMgmtContextMenu(objectType);
                        break;

                    case ClientObjectType.UserGroup:
                        menus = _menuService.GetUserGroupMgmtContextMenu(objectType);
                        break;

                    case ClientObjectType.SecurityRole:
                        menus = _menuService.GetSecurityRoleMgmtContextMenu(objectType);
                        break;

                    default:
                        menus = _menuService.GetDefaultMenu(objectType);
                        break;
                }

                // The built menu is stored, so later requests for the same object type reuse it
                // without asking the menu service.
                _objectContextMenus.Add(objectType, menus);
            }

            return menus;
        }

        /// <summary>
        /// Get the context menu for the currently selected objects
        /// </summary>
        /// <returns></returns>
        private List<MenuDataItem> GetMultiSelectObjectsContextMenu(List<IWorkstationObject> selectedObjects)
        {
            // Uniform selections get a specialised menu: all environments, all security roles or
            // all users, tested in that order. Mixed or empty selections fall back to the default
            // menu.
            if (!this.SelectedObjects.IsEmpty())
            {
                if (selectedObjects.All(obj => obj is IWorkstationEnvironment))
                {
                    return _menuService.GetEnvironmentsDefaultContextMenu(ClientObjectType.RestEnvironment);
                }

                if (selectedObjects.All(obj => obj is RestSecurityRole))
                {
                    return _menuService.GetSecurityRolesMgmtContextMenu();
                }

                if (selectedObjects.All(obj => obj is RestUser))
                {
                    return _menuService.GetUsersMgmtContextMenu();
                }
            }

            return _menuService.GetDefaultMenu(ClientObjectType.Default);
        }
        #endregion

        #region Datamodel
        /// <summary>
        /// Disconnect restserver enviormnent commands
        /// </summary>
        private RelayCommand _disconnectRestEnvCommand = null;
        private RelayCommand _treeViewDisconnectRestEnvCommand = null;
        public RelayCommand DisconnectRestEnvCommand
        {
            get
            {
                return _disconnectRestEnvCommand ?? (_disconnectRestEnvCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    // Only the RestEnvironment items in the selection
                                                                    // are passed to the service; other objects are
                                                                    // ignored.
                                                                    List<RestEnvironment> envs = SelectedObjects?.Where(e => e is RestEnvironment).Cast<RestEnvironment>().ToList();
                                                                    await _envService.DisconnectFromEnvironment(envs);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Enabled when the selection consists only of
                                                                    // RestEnvironments and at least one of them can be
                                                                    // disconnected. Example: one connected and one
                                                                    // disconnected environment enable it.
                                                                    if (!SelectedObjects.IsEmpty())
                                                                    {
                                                                        if (SelectedObjects.All(e => e is RestEnvironment))
                                                                        {
                                                                            return SelectedObjects.Any(e => (e as RestEnvironment).Status.CanBeDisconnected());
                                                                        }
                                                                    }

                                                                    return false;
                                                                }
                                                                    ));
            }
        }

        public RelayCommand TreeViewDisconnectRestEnvCommand
        {
            get
            {
                return _treeViewDisconnectRestEnvCommand ?? (_treeViewDisconnectRestEnvCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {

                                                                    //Disconnect and Connect appear at the same time but the TreeView Disconnect doesn't have the IRestContainer check.
                                                                    await _envService.DisconnectFromEnvironment(ParentBrowsingNode as RestEnvironment);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Acts on the tree's parent node rather than the
                                                                    // selection, and is unavailable in save-file and
                                                                    // insert-file dialogs.
                                                                    return ParentBrowsingNode is RestEnvironment && (ParentBrowsingNode as RestEnvironment).Status.CanBeDisconnected() && !IsSelectorDialog();
                                                                }
                                                                ));
            }
        }

        /// <summary>
        /// The save-file and insert-file dialog contexts count as selector dialogs.
        /// </summary>
        private bool IsSelectorDialog()
        {
            return WindowContext == OperationAuthorization.SaveFileDialogAuthorization || WindowContext == OperationAuthorization.InsertFileDialogAuthorization;
        }

        /// <summary>
        /// Connect RestServerEnvironment commands
        /// </summary>
        private RelayCommand _connectRestEnvCommand = null;
        public RelayCommand ConnectRestEnvCommand
        {
            get
            {
                return _connectRestEnvCommand ?? (_connectRestEnvCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    // Every selected RestEnvironment is passed to the
                                                                    // service, including any that can already be
                                                                    // disconnected.
                                                                    List<RestEnvironment> envs = SelectedObjects?.Where(e => e is RestEnvironment).Cast<RestEnvironment>().ToList();
                                                                    await _envService.ConnectToEnvironment(envs, WindowId);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Enabled when at least one selected RestEnvironment
                                                                    // cannot be disconnected; other objects in the
                                                                    // selection are ignored.
                                                                    return SelectedObjects?.Where(e => e is RestEnvironment && !(e as RestEnvironment).Status.CanBeDisconnected())?.Count() > 0;
                                                                }
                                                                ));
            }
        }

        private RelayCommand _connectToConsulCommand = null;
        public RelayCommand ConnectToConsulCommand
        {
            get
            {
                return _connectToConsulCommand ?? (_connectToConsulCommand = new RelayCommand(
                    () => //Execute
                    {
                        var restEnv = SelectedObject as RestEnvironment;
                        var msg = new CreateConsulLoginDialogMessage(WindowId, restEnv);
                        MessengerInstance.Send(msg);
                    },
                    () => //Can Execute
                    {
                        var restEnv = SelectedObject as RestEnvironment;
                        // Consul login is offered for a RestEnvironment whose API supports
                        // topology and whose status cannot be disconnected.
                        return restEnv != null && 
                            restEnv.ApiStatus.IsTopologyVersionSupported() && 
                            !restEnv.Status.CanBeDisconnected();
                    }
                    ));
            }
        }

        private RelayCommand _treeViewConnectRestEnvCommand = null;
        public RelayCommand TreeViewConnectRestEnvCommand
        {
            get
            {
                return _treeViewConnectRestEnvCommand ?? (_treeViewConnectRestEnvCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    await _envService.ConnectToEnvironment(ParentBrowsingNode as RestEnvironment, WindowId);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Unlike the tree-view disconnect, this stays
                                                                    // enabled in a selector dialog as long as nothing is
                                                                    // selected.
                                                                    return ParentBrowsingNode is RestEnvironment && !(ParentBrowsingNode as RestEnvironment).Status.CanBeDisconnected() && (SelectedObject == null || !IsSelectorDialog());
                                                                }
                                                                ));
            }
        }

        /// <summary>
        /// Remove environemnt
        /// </summary>
        private RelayCommand _removeEnvCommand = null;
        public RelayCommand RemoveEnvCommand
        {
            get
            {
                return _removeEnvCommand ?? (_removeEnvCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    // Remove the first environment that is currently selected. 
                                                                    // When we eventually support multi-select, this will probably change.
                                                                    RestEnvironment env = SelectedObjects?.Where(e => e is RestEnvironment).Cast<RestEnvironment>().FirstOrDefault();
                                                                    // Only the first selected RestEnvironment is
                                                                    // removed; a selection without one passes null to
                                                                    // the service.
                                                                    await _envService.RemoveEnvironment(env);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Availability follows the single SelectedObject
                                                                    // being a RestEnvironment.
                                                                    if (SelectedObject != null && SelectedObject is RestEnvironment)
                                                                    {
                                                                        return true;
                                                                    }
                                                                    return false;
                                                                }
                                                                ));
            }
        }

        /// <summary>
        /// Update project selection command
        /// </summary>
        private RelayCommand _updateProjectSelectionCommand = null;
        public RelayCommand UpdateProjectSelectionCommand
        {
            get
            {
                return _updateProjectSelectionCommand ?? (_updateProjectSelectionCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    RestEnvironment selectedEnv = SelectedObject as RestEnvironment;
                                                                    await _envService.UpdateProjectSelection(WindowId, selectedEnv);
                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Updating the project selection requires the status
                                                                    // to be exactly Connected, not merely one that can
                                                                    // be disconnected.
                                                                    return (SelectedObject != null && SelectedObject is RestEnvironment && (SelectedObject as RestEnvironment).Status == ConnectionStatus.Connected);
                                                                }
                                                                ));
            }
        }
        #endregion

        #region Menu only commands
        private RelayCommand _getShareLinkCommand = null;
        public RelayCommand GetShareLinkCommand
        {
            get
            {
                return _getShareLinkCommand ?? (_getShareLinkCommand = new RelayCommand(
                                                                () => //Execute
                                                                {
                                                                    RestObject selectedObject = SelectedObject as RestObject;

                                                                    // The share dialog is opened with a callback that
                                                                    // does nothing.
                                                                    Action<string> shareCallBack = p => { };
                                                                    var message = new CreateGetShareLinkDialogMessage(WindowId, selectedObject, shareCallBack);
                                                                    MessengerInstance.Send(message);
                                                                },
                                                                CanGetShareLink
                                                                ));
            }
        }

        /// <summary>
        /// A share link requires the online state and a selected dossier or report services
        /// document.
        /// </summary>
        private bool CanGetShareLink()
        {
            if (IsOnline == false)
            {
                return false;
            }

            if (SelectedObject != null)
            {
                switch (SelectedObject.WorkstationObjectType)
                {
                    case ClientObjectType.Dossier:
                    case ClientObjectType.ReportServicesDocument:
                        return true;
                    default:
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// View in Browser command
        /// </summary>
        private RelayCommand _viewInBrowserCommand = null;
        public RelayCommand ViewInBrowserCommand
        {
            get
            {
                return _viewInBrowserCommand ?? (_viewInBrowserCommand = new RelayCommand(
                                                                () => //Execute
                                                                {
                                                                    RestObject restDossier = SelectedObject as RestObject;
                                                                    try
                                                                    {
                                                                        // Validation failure stops the command with an error
                                                                        // naming the object, so only a valid object reaches
                                                                        // link creation.
                                                                        restDossier.EnsureRestObjectValidation();
                                                                    }
                                                                    catch (Exception ex)
                                                                    {
                                                                        string message = string.Format(_localizedConstantsService.PUBLISH_ARGUMENTS_MISSING, restDossier?.Name);
                                                                        MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
                                                                        return;
                                                                    }

                                                                    GetShareLinkAndOpenInBrowser(restDossier);
                                                                },
                                                                CanViewInBrowser
                                                                ));
            }
        }

        /// <summary>
        /// Offered only for a dossier, and only while WorkMode is LiveDossier.
        /// </summary>
        private bool CanViewInBrowser()
        {
            return SelectedObject?.WorkstationObjectType == ClientObjectType.Dossier &&
                WorkMode == DossierEditorWorkMode.LiveDossier;
        }

        private void GetShareLinkAndOpenInBrowser(RestObject restDossier)
        {
            // The link is built from the object and opened in the external browser together with
            // the environment DTO of the object's project.
            string url = restDossier.CreateShareLink();
            EnvironmentDTO env = restDossier.Project.EnvironmentDTO;
            _openExternalWebBrowserService.OpenWebBrowser(env, url, false, WindowId);
        }

        private RelayCommand _sendToLibrariesCommand = null;
        public RelayCommand SendToLibrariesCommand
        {
            get
            {
                return _sendToLibrariesCommand ?? (_sendToLibrariesCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    await ExecuteSendToLibraries();
                                                                },
                                                                CanPublish
                                                                ));
            }
        }

        /// <summary>
        /// Dispatches on the selection: a RestObject opens the send-to-libraries dialog, a
        /// LocalFileInfo is published directly, and otherwise the whole list is checked and sent as
        /// a batch. Since SelectedObjects is never null, the last branch runs whenever neither type
        /// matches.
        /// </summary>
        private async Task ExecuteSendToLibraries()
        {
            if (SelectedObject is RestObject)
            {
                MessengerInstance.Send(new CreateSendToLibrariesDialogMessage(SelectedObject) { ParentWindowId = WindowId });
            }
            else if (SelectedObject is LocalFileInfo)
            {
                await PublishLocalFile(SelectedObject);
            }
            else if (SelectedObjects != null)
            {
                PublishMultiRestObjects(SelectedObjects);
            }
        }

        private async Task PublishLocalFile(IWorkstationObject selectedObject)
        {
            LocalFileInfo localDossier = selectedObject as LocalFileInfo;
            // The local file is offered to every environment the service returns.
            IReadOnlyDictionary<string, IWorkstationEnvironment> envMap = await _envService.GetEnvironments(ConnectionStatus.Disconnected);
            await _publishDossierService.Publish(localDossier, envMap.Values, WindowId);
        }

        private void PublishMultiRestObjects(List<IWorkstationObject> selectedObjects)
        {
            // A batch larger than Constants.MAX_OBJECTS_TO_PUBLISH, or one that spans more than
            // one environment, is refused with an error before any dialog opens.
            if (selectedObjects.Count > Constants.MAX_OBJECTS_TO_PUBLISH)
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.SEND_TO_LIBRARIES_FAILED, WindowId, MessengerInstance, _localizedConstantsService.PUBLISH_OBJECTS_EXCEED_MAX, _localizedConstantsService);
                return;
            }
            if (!selectedObjects.AreWithinSameEnvironment())
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.SEND_TO_LIBRARIES_FAILED, WindowId, MessengerInstance, _localizedConstantsService.PUBLISH_OBJECTS_ENVIRONMENT_DIFFERENT, _localizedConstantsService);
                return;
            }

            MessengerInstance.Send(new CreateSendToLibrariesDialogMessage(selectedObjects) { ParentWindowId = WindowId });
        }

        /// <summary>
        /// Requires the online state. A single selection must be a dossier, report services
        /// document or local file; without one, the multi-selection must be non-empty and hold only
        /// dossiers and report services documents.
        /// </summary>
        private bool CanPublish()
        {
            if (IsOnline == false)
            {
                return false;
            }

            if (SelectedObject != null)
            {
                switch (SelectedObject.WorkstationObjectType)
                {
                    case ClientObjectType.Dossier:
                    case ClientObjectType.ReportServicesDocument:
                    case ClientObjectType.LocalFile:
                        return true;
                    default:
                        return false;
                }
            }

            return SelectedObjects != null && SelectedObjects.Any()
                    && SelectedObjects.All(p =>
                        p.WorkstationObjectType == ClientObjectType.Dossier ||
                        p.WorkstationObjectType == ClientObjectType.ReportServicesDocument);
        }

        private RelayCommand _certifyCommand = null;
        public RelayCommand CertifyCommand
        {
            get
            {
                return _certifyCommand ?? (_certifyCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    // Only objects eligible at click time are passed, so
                                                                    // a mixed selection certifies just the uncertified
                                                                    // ones. Example: three selected dossiers with one
                                                                    // already certified send two.
                                                                    IEnumerable<IWorkstationObject> selectedCertifiableObjects = SelectedObjects.Where(selectedObject =>
                                                                        CanCertifyOrDecertifySingleObject(selectedObject, true));

                                                                    await this._certifyRestObjectService.CertifyRestObjects(selectedCertifiableObjects, true, WindowId).RunModal(WindowId, MessengerInstance);

                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    // Enabled when the selection is within the operation
                                                                    // limit and at least one object could change its
                                                                    // certification.
                                                                    return !SelectedObjects.IsEmpty() && SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations &&
                                                                            SelectedObjects.Any(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, true));
                                                                }
                                                                ));
            }
        }

        private RelayCommand _decertifyCommand = null;
        public RelayCommand DecertifyCommand
        {
            get
            {
                return _decertifyCommand ?? (_decertifyCommand = new RelayCommand(
                                                                async () => //Execute
                                                                {
                                                                    IEnumerable<IWorkstationObject> selectedDecertifiableObjects = SelectedObjects.Where(selectedObject =>
                                                                        CanCertifyOrDecertifySingleObject(selectedObject, false));

                                                                    //selectedDecertifiableObjects represents a copy of the selected objects, which were undeertifiable at the time of pressing decertify button
                                                                    //Some of these objects might stop being undecertifiable already (e.g. if a user manually decertifies an object)
                                                                    //This check will be done in the RestObject.Decertify(), which is called down the line. No need to add it here
                                                                    await this._certifyRestObjectService.CertifyRestObjects(selectedDecertifiableObjects, false, WindowId).RunModal(WindowId, MessengerInstance);

                                                                },
                                                                () => //Can Execute
                                                                {
                                                                    return !SelectedObjects.IsEmpty() && SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations &&
                                                                            SelectedObjects.Any(selectedObject => CanCertifyOrDecertifySingleObject(selectedObject, false));
                                                                }
                                                                ));
            }
        }

        /// <summary>
        /// An object qualifies when it has the Certify permission, exposes certification, is not a
        /// library shortcut, and its current certification differs from the requested one. With
        /// willBeCertified true it finds uncertified objects; with false, certified ones.
        /// </summary>
        private bool CanCertifyOrDecertifySingleObject(IWorkstationObject selectedObject, bool willBeCertified)
        {
            if (selectedObject == null)
            {
                return false;
            }

            if (!selectedObject.CanPerformAction(PermissibleActions.Certify))
            {
                return false;
            }

            IHasCertification selectedHasCert = selectedObject as IHasCertification;
            return selectedHasCert != null
                && selectedObject.WorkstationObjectType != ClientObjectType.LibraryShortcut
                && (selectedHasCert.CertificationObject.IsCertified != willBeCertified);
        }

        private RelayCommand _editDatasetCommand = null;
        public RelayCommand EditDatasetCommand
        {
            get
            {
                return _editDatasetCommand ?? (_editDatasetCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                RestDataset dataSetItem = SelectedObject as RestDataset;
                                                DataEditorHelpers.OpenDatasetEditor(dataSetItem, WindowId, MessengerInstance);
                                            },
                                            () => //Can Execute
                                            {
                                                return IsDataset();
                                            }
                                            ));
            }
        }

        private RelayCommand _refreshDatasetCommand = null;
        public RelayCommand RefreshDatasetCommand
        {
            get
            {
                return _refreshDatasetCommand ?? (_refreshDatasetCommand = new RelayCommand(
                                            () =>
                                            {
                                                RestDataset restDataset = SelectedObject as RestDataset;
                                                DataEditorHelpers.OpenDatasetFreshWindow(restDataset, WindowId, MessengerInstance);
                                            },
                                            () => //Can Execute
                                            {
                                                // Refresh and scheduling are offered for datasets
                                                // that IsDDACube does not report as such cubes.
                                                return IsDataset() && !SelectedObject.IsDDACube();
                                            }));
            }
        }

        private RelayCommand _scheduleDatasetCommand = null;
        public RelayCommand ScheduleDatasetCommand
        {
            get
            {
                return _scheduleDatasetCommand ?? (_scheduleDatasetCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                RestDataset restDataset = SelectedObject as RestDataset;
                                                DataEditorHelpers.OpenDatasetScheduleWindow(restDataset, WindowId, MessengerInstance);
                                            },
                                            () => //Can Execute
                                            {
                                                return IsDataset() && !SelectedObject.IsDDACube();
                                            }
                                            ));
            }
        }

        /// <summary>
        /// A selection that is not a RestObject yields null, which compares unequal to Dataset.
        /// </summary>
        private bool IsDataset()
        {
            return (SelectedObject as RestObject)?.WorkstationObjectType == ClientObjectType.Dataset;
        }

        private RelayCommand _editHyperCardCommand = null;
        public RelayCommand EditHyperCardCommand
        {
            get
            {
                return _editHyperCardCommand ?? (_editHyperCardCommand = new RelayCommand(
                    () => //Execute
                    {
                        HyperCardHelpers.OpenHyperCardEditor(SelectedObject, WindowId, MessengerInstance);
                    },
                    CanEditHyperCard
                    ));
            }
        }

        /// <summary>
        /// Editing needs a window that allows opening, a hypercard object and the EditHyperCard
        /// permission.
        /// </summary>
        private bool CanEditHyperCard()
        {
            return SelectedObject != null
                && IsOpenOperationAvailable
                && (SelectedObject.WorkstationObjectType == ClientObjectType.HyperCard
                    && SelectedObject.CanPerformAction(PermissibleActions.EditHyperCard));
        }

        private RelayCommand _createHyperCardFromDatasetCommand = null;
        public RelayCommand CreateHyperCardFromDatasetCommand
        {
            get
            {
                return _createHyperCardFromDatasetCommand ?? (_createHyperCardFromDatasetCommand = new RelayCommand(
                    () => //Execute
                    {
                        HyperCardHelpers.CreateHyperCardFromDataset(SelectedObject, this.WindowId, MessengerInstance);
                    },
                    CanCreateHyperCardFromDataset
                    ));
            }
        }

        /// <summary>
        /// Requires a dataset or cube that IsDDACube does not flag, in an environment whose API
        /// supports cards. An environment that is not a RestEnvironment, or a missing status, fails
        /// the final == true test.
        /// </summary>
        private bool CanCreateHyperCardFromDataset()
        {
            return IsOpenOperationAvailable && SelectedObject.IsDatasetOrCube() && !SelectedObject.IsDDACube()
                && (SelectedObject.GetEnvironment() as RestEnvironment)?.ApiStatus?.IsCardsVersionSupported() == true;
        }

        private RelayCommand _createDossierByClientObjectCommand = null;
        public RelayCommand CreateDossierByClientObjectCommand
        {
            get
            {
                return _createDossierByClientObjectCommand ?? (_createDossierByClientObjectCommand = new RelayCommand(
                    () => //Execute
                    {
                        // Only the RestObject items of the selection are passed; other objects are
                        // dropped.
                        DataEditorHelpers.CreateDossierByClientObject(SelectedObjects.Where(e => e is RestObject).Cast<RestObject>().ToList(), WindowId, MessengerInstance);
                    },
                    CanCreateDossier
                    ));
            }
        }

        private bool CanCreateDossier()
        {
            // True when at least one selected item is a RestObject.
            return SelectedObjects?.Where(e => e is RestObject).Cast<RestObject>().ToList()?.Count > 0;
        }

        private RelayCommand _openScriptCommand = null;
        public RelayCommand OpenScriptCommand
        {
            get
            {
                return _openScriptCommand ?? (_openScriptCommand = new RelayCommand(
                    async () => //Execute
                    {
                        // Opening a script uses the same availability check as downloading: the
                        // selection must be a RestScript.
                        await _commandManagerService.OpenScript(SelectedObject as RestScript, WindowId);
                    },
                    CanDownloadScript
                    ));
            }
        }

        private RelayCommand _downloadScriptCommand = null;
        public RelayCommand DownloadScriptCommand
        {
            get
            {
                return _downloadScriptCommand ?? (_downloadScriptCommand = new RelayCommand(
                    () =>  // execute
                    {
                        _commandManagerService.DownloadScript(SelectedObject as RestScript, WindowId);
                    },
                    CanDownloadScript
                    ));
            }
        }

        private bool CanDownloadScript()
        {
            return SelectedObject is RestScript;
        }

        private RelayCommand _uploadScriptCommand = null;
        public RelayCommand UploadScriptCommand
        {
            get
            {
                return _uploadScriptCommand ?? (_uploadScriptCommand = new RelayCommand(
                    async () =>  // execute
                    {
                        // The upload is offered to all connected environments and requires at
                        // least one of them.
                        await _commandManagerService.UploadScript(_connectedEnvironments.ToList<IWorkstationEnvironment>(), WindowId);
                    },
                    CanUploadScript
                    ));
            }
        }

        private bool CanUploadScript()
        {
            return !_connectedEnvironments.IsEmpty();
        }

        private RelayCommand _copyLinkCommand = null;
        public RelayCommand CopyLinkCommand
        {
            get
            {
                return _copyLinkCommand ?? (this._copyLinkCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            try
                                                            {
                                                                // An empty or missing publish link is turned into an
                                                                // exception, so it reaches the same error popup as
                                                                // other failures.
                                                                string publishLink = (SelectedObject as RestLibraryShortcut).PublishLink;
                                                                if (string.IsNullOrEmpty(publishLink))
                                                                {
                                                                    throw new ArgumentNullException("PublishLink");
                                                                }

                                                                // The clipboard write goes through the shared UI
                                                                // command and is skipped when that command refuses
                                                                // the text.
                                                                if (GlobalUICommands.CopyToClipboardCommand.CanExecute(publishLink))
                                                                {
                                                                    GlobalUICommands.CopyToClipboardCommand.Execute(publishLink);
                                                                }
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                string message = string.Format(_localizedConstantsService.TRY_COPY_LINK_FAILED, SelectedObject?.Name);
                                                                MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
                                                            }
                                                        },
                                                        CanCopyLink));
            }
        }

        private bool CanCopyLink()
        {
            if (SelectedObject != null && SelectedObject is RestLibraryShortcut)
            {
                return true;
            }

            return false;
        }

        private RelayCommand _viewRelatedContentCommand = null;
        public RelayCommand ViewRelatedContentCommand
        {
            get
            {
                return _viewRelatedContentCommand ?? (_viewRelatedContentCommand = new RelayCommand(
                                            () => //Execute
                                            {
                                                // Opens the properties window for the selected
                                                // object with the related content tab chosen.
                                                MessengerInstance.Send(new CreatePropertiesWindowMessage(SelectedObject)
                                                {
                                                    ParentWindowId = WindowId,
                                                    TabControlSelectedValue = TabControlSelection.RelatedContentTab
                                                });
                                            },
                                            CanViewRelatedContent
                                            ));
            }
        }

        private bool CanViewRelatedContent()
        {
            // Related content is offered only for dossiers and report services documents.
            return SelectedObject != null && (SelectedObject.WorkstationObjectType == ClientObjectType.Dossier ||
                                              SelectedObject.WorkstationObjectType == ClientObjectType.ReportServicesDocument);
        }

        #endregion

        #region Bound properties
        private List<MenuDataItem> _userManagementObjectContextMenus = null;
        /// <summary>
        /// Starts null and is filled only when OpenUserManagementContextSubmenuCommand runs.
        /// </summary>
        public List<MenuDataItem> UserManagementObjectContextMenus
        {
            get
            {
                return _userManagementObjectContextMenus;
            }
            set
            {
                _userManagementObjectContextMenus = value;
                RaisePropertyChanged(nameof(UserManagementObjectContextMenus));
            }
        }

        private List<MenuDataItem> _envTreeViewObjectContextMenus = null;
        /// <summary>
        /// Starts null and is filled only when OpenEnvMenuCommand runs.
        /// </summary>
        public List<MenuDataItem> EnvTreeViewObjectContextMenus
        {
            get
            {
                return _envTreeViewObjectContextMenus;
            }
            set
            {
                _envTreeViewObjectContextMenus = value;
                RaisePropertyChanged(nameof(EnvTreeViewObjectContextMenus));
            }
        }

        #endregion

        #region user management commands

        /// <summary>
        /// Edit user command
        /// </summary>
        private RelayCommand _editUserCommand = null;
        public RelayCommand EditUserCommand
        {
            get
            {
                return _editUserCommand ?? (_editUserCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // Only a RestUser opens the dialog. The dialog gets
                                                            // the user's environment and DTO, and its two
                                                            // constructor callbacks are null.
                                                            RestUser selectedUser = SelectedObject as RestUser;
                                                            if (selectedUser != null)
                                                            {
                                                                CreateAdministerUserDialogMessage createAdministerUserDialogMessage =
                                                                    new CreateAdministerUserDialogMessage(null, null)
                                                                    {
                                                                        ParentWindowId = WindowId,
                                                                        SelectedEnvironment = selectedUser.Environment,
                                                                        UserDto = selectedUser.UserDTO
                                                                    };
                                                                MessengerInstance.Send(createAdministerUserDialogMessage);
                                                            }
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            return CanExecuteUser(SelectedObject);
                                                        }
                                                        ));
            }
        }

        /// <summary>
        /// Edit user group command
        /// </summary>
        private RelayCommand _editUserGroupCommand = null;

        public RelayCommand EditUserGroupCommand
        {
            get
            {
                return _editUserGroupCommand ?? (_editUserGroupCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // Only a RestUserGroup opens the dialog, which gets
                                                            // the group's environment and DTO.
                                                            RestUserGroup selectedUserGroup = SelectedObject as RestUserGroup;
                                                            if (selectedUserGroup != null)
                                                            {
                                                                CreateAdministerUserGroupDialogMessage createAdministerUserGroupDialogMessage =
                                                                    new CreateAdministerUserGroupDialogMessage(null, null)
                                                                    {
                                                                        ParentWindowId = WindowId,
                                                                        SelectedEnvironment = selectedUserGroup.Environment,
                                                                        UserGroupDto = selectedUserGroup.GroupDTO
                                                                    };
                                                                MessengerInstance.Send(createAdministerUserGroupDialogMessage);
                                                            }
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            return CanExecuteUserGroup(SelectedObject);
                                                        }
                                                        ));
            }
        }

        private RelayCommand _deleteSecurityRolesCommand = null;
        public RelayCommand DeleteSecurityRolesCommand
        {
            get
            {
                return _deleteSecurityRolesCommand ?? (_deleteSecurityRolesCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            MessengerInstance.Send(new GenericMessage<UserManagementObjectAction>(UserManagementObjectAction.DeleteSecurityRoles),
                                                                WindowId);
                                                        },
                                                        () => //Can Execute
                                                        {
                                                            // Enabled for one up to
                                                            // Constants.MaxObjectsSupportedForOperations
                                                            // objects, each a security role the user may manage.
                                                            return !SelectedObjects.IsEmpty() &&
                                                                SelectedObjects.Count <= Constants.MaxObjectsSupportedForOperations &&
                                                                SelectedObjects.All(selectedObject => CanExecuteSecurityRole(selectedObject));
                                                        }
                                                        ));
            }
        }

        /// <summary>
        /// User activity command
        /// </summary>
        private RelayCommand _userActivityCommand = null;

        public RelayCommand UserActivityCommand
        {
            get
            {
                return _userActivityCommand ?? (_userActivityCommand = new RelayCommand(
                    () => //Execute
                    {
                        MessengerInstance.Send(new CreatePropertiesWindowMessage(SelectedObject)
                        {
                            ParentWindowId = WindowId,
                            TabControlSelectedValue = TabControlSelection.UserActivityTab
                        });
                    },
                    () => //Can Execute
                    {
                        // Offered only when the single selected object is a user.
                        return SelectedObject?.WorkstationObjectType == ClientObjectType.User;
                    }));
            }
        }

        #endregion
        /// <summary>
        /// True for an empty selection. Otherwise every object's project must be the same reference
        /// as the first object's project. Example: three objects from project A give true; adding
        /// one from project B gives false.
        /// </summary>
        public bool AreSelectedObjectsInSameProject
        {
            get
            {
                if (!SelectedObjects.Any())
                {
                    return true;
                }

                IWorkstationProject selectedProject = SelectedObjects.First().Project;
                return SelectedObjects.All(y => y.Project == selectedProject);
            }
        }

        public bool IsOpenOperationAvailable
        {
            get
            {
                // Opening is available unless OperationAuthorization has the OpenOperationDisabled
                // flag set.
                return !OperationAuthorization.HasFlag(OperationAuthorization.OpenOperationDisabled);
            }
        }

        #region Files
        /// <summary>
        /// Read by CanViewInBrowser. It is set from outside this class and raises no notification.
        /// </summary>
        public DossierEditorWorkMode WorkMode { get; set; }

        private RelayCommand _removeFromLibraryCommand = null;
        public RelayCommand RemoveFromLibraryCommand
        {
            get
            {
                return _removeFromLibraryCommand ?? (_removeFromLibraryCommand = new RelayCommand(
                                                        () => //Execute
                                                        {
                                                            // No can-execute delegate is given, so the command
                                                            // is always enabled; the receiver performs the
                                                            // removal.
                                                            MessengerInstance.Send(new GenericMessage<WorkStationObjectAction>(WorkStationObjectAction.RemoveFromLibrary), WindowId);
                                                        },
                                                        false));
            }
        }

        #endregion
        #region Plugin related
        private List<PluginEnvironmentInformationDTO> _pluginEnvironmentInformation = null;
        public List<PluginEnvironmentInformationDTO> PluginEnvironmentInformation
        {
            get { return this._pluginEnvironmentInformation; }
            private set
            {
                // The lists are compared by reference, so a newly built list always notifies even
                // when its contents match the old one.
                if (this._pluginEnvironmentInformation != value)
                {
                    this._pluginEnvironmentInformation = value;
                    this.RaisePropertyChanged(nameof(PluginEnvironmentInformation));
                }
            }
        }

        private Dictionary<string, PluginMenuDataItem> _smartFolderMenus = null;
        public Dictionary<string, PluginMenuDataItem> SmartFolderMenus
        {
            get
            {
                // Initialize normally fills this with plugin-refreshed menus; this lazy branch
                // only builds the plain smart folder menus.
                return _smartFolderMenus ?? (_smartFolderMenus = _menuService.GetSmartFolderMenus());
            }
            set
            {

                this._smartFolderMenus = value;
                RaisePropertyChanged(nameof(SmartFolderMenus));
            }
        }
        #endregion
        #endregion
    }
}
