/*
 * Backs a smart-folder navigation control. It holds the folder entries as a list grouped by
 * GroupName and keeps the selected entry in step with other views through messages sent with the
 * window id as token. It also exposes commands to create items, upload scripts and open help
 * pages, with capability flags computed from the connected environments. Initialize must run after
 * construction: it stores the dialog type, loads the entries, selects the initial folder without
 * broadcasting, and only then listens for status messages. Picking a folder here broadcasts a
 * status message, while incoming messages from other senders move the selection without sending
 * anything back.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel
{
    public class SmartFolderCtrlViewModel : WorkstationViewModelBase, ISmartFolderCtrlViewModel
    {
        private List<WidgetCollectionDataItem<SmartFolder>> _browseObjectList;

        /// <summary>
        /// The setter wraps each newly assigned list in a fresh grouped ListCollectionView and
        /// assigns it through BrowseObjects, so bindings get a change notification. Changing the
        /// existing list in place rebuilds nothing.
        /// </summary>
        public List<WidgetCollectionDataItem<SmartFolder>> BrowseObjectList
        {
            get { return _browseObjectList; }

            set
            {
                _browseObjectList = value;
                var lcv = new ListCollectionView(_browseObjectList);
                lcv.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                BrowseObjects = lcv;
            }
        }

        private ListCollectionView _browseObjects;

        public ListCollectionView BrowseObjects
        {
            get
            {
                // Builds the grouped view lazily when nothing has been assigned yet, using the
                // same GroupName grouping as the BrowseObjectList setter.
                if (_browseObjects == null)
                {
                    _browseObjects = new ListCollectionView(_browseObjectList);
                    _browseObjects.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                }

                return _browseObjects;
            }
            set
            {
                _browseObjects = value;
                RaisePropertyChanged("BrowseObjects");
            }
        }

        /// <summary>
        /// Computed on every read from the dialog type that Initialize stored. It is true only for
        /// the InsertDataset, InsertObject and SelectDataset dialog types.
        /// </summary>
        public bool IsSaveDialogSmartModeVisible => FileDialogType == FileDialogType.InsertDataset || FileDialogType == FileDialogType.InsertObject || FileDialogType == FileDialogType.SelectDataset;

        private FileDialogType _fileDialogType;

        public FileDialogType FileDialogType
        {
            get { return _fileDialogType; }
        }

        public WidgetCollectionDataItem<SmartFolder> SelectedViewObject
        {
            get { return _selectedViewObject; }

            set
            {
                if (_selectedViewObject == value) return;
                // A list that clears its selection passes null; no folder was chosen, so nothing
                // is sent.
                if (value == null) return;

                // The message is built before the field is overwritten, so its old value is the
                // previous selection's folder, or null on the first user pick.
                var msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SmartFolder, _selectedViewObject?.DataItem, value.DataItem);
                // Both checks are needed: the folder value identifies plugin content, and the type
                // check guarantees that the cast below yields an item that carries
                // SmartFolderInfo.
                if (value.DataItem == SmartFolder.PluginContent && value is PluginSmartFolderWidgetCollectionDataItem)
                {
                    var pluginSmartFolder = value as PluginSmartFolderWidgetCollectionDataItem;
                    msg.Parameters.AddParameter(pluginSmartFolder.SmartFolderInfo);
                }

                // Marking this instance as sender lets HandleUIChangedMsg ignore the echo when the
                // message comes back on the same window token.
                msg.Sender = this;
                MessengerInstance.Send(msg, WindowId);
                _selectedViewObject = value;
                RaisePropertyChanged("SelectedViewObject");
            }
        }

        private WidgetCollectionDataItem<SmartFolder> _selectedViewObject;

        public RelayCommand DashBoardCreateCommand
        {
            get
            {
                return _dashBoardCreateCommand ?? (_dashBoardCreateCommand = new RelayCommand(
                    () =>
                    {
                        // The creation callback does nothing. The message goes on the global
                        // default messenger rather than MessengerInstance, with the parent window
                        // id carried inside the message instead of as a token.
                        var msg = new CreateDataObjectEditorWindowMessage((IWorkstationObject newObject) => { }, null);
                        msg.ParentWindowId = WindowId;
                        Messenger.Default.Send(msg);
                    }));
            }
        }

        private RelayCommand _dashBoardCreateCommand;
        private RelayCommand _openNewDatasetContextMenuCommand;
        private RelayCommand<MenuDataItem> _createNewDatasetCommand;
        private RelayCommand<MenuDataItem> _createNewDataPrepCommand;
        private RelayCommand _openNewDataPrepContextMenuCommand;
        private RelayCommand _createApplicationCommand;
        private RelayCommand _createHyperCardCommand;
        private RelayCommand _uploadScriptCommand;
        private bool _isEnvironmentMenuOpened;
        private List<MenuDataItem> _environmentContextMenus;
        private bool _isEnvironmentContextMenuAvailable;
        private RelayCommand _openCommunityCommand;
        private RelayCommand _openGettingStartedCommand;
        private RelayCommand _showHideResourcesCommand;

        public RelayCommand OpenNewDatasetContextMenuCommand
        {
            get
            {
                return _openNewDatasetContextMenuCommand ?? (_openNewDatasetContextMenuCommand = new RelayCommand(
                    async () =>
                    {
                        // On failure, IsEnvCascadeMenusAvailable has already shown the localized
                        // error, so the command just stops and the menu stays closed.
                        if (!await IsEnvCascadeMenusAvailable(_localizedConstantsService.CANNOT_CREATE_DATASET_INFO, _localizedConstantsService.CANNOT_CREATE_DATASET_INFO_DETAIL)) return;
                        // CreateNewDatasetCommand is handed to the menu service as the command for
                        // the menu items. Picking a project then runs it with that item as
                        // parameter.
                        var allMenus = await _cascadeMenuService.GetEnvironmentCascadeMenus(CreateNewDatasetCommand);
                        EnvironmentContextMenus = CheckDatasetPrivilegesInMenus(allMenus);
                        IsEnvironmentMenuOpened = true;
                    }));
            }
        }

        private List<MenuDataItem> CheckDatasetPrivilegesInMenus(List<MenuDataItem> allMenus)
        {
            if (allMenus != null)
            {
                // Only the second-level items, the children of each top-level entry, get an
                // enabled state. An item is enabled only when its Tag is a RestProject whose
                // CanPerformAction(CreateDataset) is true. Non-project tags become disabled,
                // top-level entries are left as they are, and a null list is returned unchanged.
                allMenus.SelectMany(m => m.Children).ForEach(m => m.IsEnabled = (m.Tag as RestProject)?.CanPerformAction(PermissibleActions.CreateDataset) == true);
            }
            return allMenus;
        }


        public RelayCommand<MenuDataItem> CreateNewDatasetCommand
        {
            get
            {
                return _createNewDatasetCommand ?? (_createNewDatasetCommand = new RelayCommand<MenuDataItem>(
                  (MenuDataItem menu) =>
                  {
                      // A null menu item or a Tag that is not a RestProject does nothing, and the
                      // menu stays open.
                      var project = menu?.Tag as RestProject;
                      if (project != null)
                      {
                          var msg = new CreateDatasetEditorWindowMessage(project, null, (IWorkstationObject newObject) => { }) { ParentWindowId = WindowId };
                          MessengerInstance.Send(msg);
                          IsEnvironmentMenuOpened = false;
                      }
                  }));
            }
        }


        public RelayCommand<MenuDataItem> CreateNewDataPrepCommand
        {
            get
            {
                return _createNewDataPrepCommand ?? (_createNewDataPrepCommand = new RelayCommand<MenuDataItem>(
                  (MenuDataItem menu) =>
                  {
                      var selectedProject = menu?.Tag as RestProject;
                      if (selectedProject != null)
                      {
                          // The chosen project only decides whether to go on; the helper is called
                          // with a null dataset and the window id, then the menu is closed.
                          HyperCardHelpers.CreateHyperCardFromDataset(null, WindowId, MessengerInstance);
                          IsEnvironmentMenuOpened = false;
                      }
                  }));
            }
        }

        public RelayCommand OpenNewDataPrepContextMenuCommand
        {
            get
            {
                return _openNewDataPrepContextMenuCommand ?? (_openNewDataPrepContextMenuCommand = new RelayCommand(
                    async () =>
                    {
                        if (!await IsEnvCascadeMenusAvailable(_localizedConstantsService.CANNOT_CREATE_DATAPREP_INFO, _localizedConstantsService.CANNOT_CREATE_DATAPREP_INFO_DETAIL)) return;


                        var allMenus = await _cascadeMenuService.GetEnvironmentCascadeMenus(CreateNewDataPrepCommand);
                        // Data-prep menus reuse the dataset privilege check, so a project is
                        // selectable here only if it allows CreateDataset.
                        EnvironmentContextMenus = CheckDatasetPrivilegesInMenus(allMenus);
                        IsEnvironmentMenuOpened = true;
                    }));
            }
        }


        private async Task<bool> IsEnvCascadeMenusAvailable(string errorMessage, string errorMsgDetail)
        {
            // The availability result is stored in the bindable flag on every call, before it is
            // tested.
            IsEnvironmentContextMenuAvailable = await _cascadeMenuService.IsEnvironmentCascadeMenusAvailable();
            if (!IsEnvironmentContextMenuAvailable)
            {
                // Shows the caller's localized message and detail on this window, then reports
                // false so the calling command returns early.
                MessageBoxHelpers.PopupErrorMessage(errorMessage, WindowId, MessengerInstance, errorMsgDetail, _localizedConstantsService);
                return false;
            }

            return true;
        }

        public RelayCommand CreateApplicationCommand
        {
            get
            {
                return _createApplicationCommand ?? (_createApplicationCommand = new RelayCommand(
                           () =>
                           {
                               // Connection is checked when the command runs, not through a
                               // can-execute test, so the user gets an explanatory error instead
                               // of a disabled button.
                               if (!_envService.IsConnected())
                               {
                                   MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.CANNOT_CREATE_APPLICATION_INFO, WindowId, MessengerInstance, _localizedConstantsService.CANNOT_CREATE_APPLICATION_INFO_DETAIL, _localizedConstantsService);
                                   return;
                               }

                               MessengerInstance.Send(new CreateNewApplicationDialogMessage());
                           }));
            }
        }

        public RelayCommand CreateHyperCardCommand
        {
            get
            {
                return _createHyperCardCommand ?? (_createHyperCardCommand = new RelayCommand(
                         async () =>
                         {
                             // _connectedEnvironments is a deferred Select, so ToList enumerates
                             // the environments from the latest SetEnvironmentInfo call at the
                             // time the command runs.
                             await HyperCardHelpers.CreateNewHyperCard(WindowId, _connectedEnvironments.ToList(), MessengerInstance);
                         },
                         CanCreateHyperCard));

            }
        }

        public RelayCommand UploadScriptCommand
        {
            get
            {
                return _uploadScriptCommand ?? (_uploadScriptCommand = new RelayCommand(
                           async () =>
                           {
                               await _commandManagerService.UploadScript(_connectedEnvironments.ToList<IWorkstationEnvironment>(), WindowId);
                           }, CanUploadScript));
            }
        }

        public bool IsEnvironmentMenuOpened
        {
            get { return _isEnvironmentMenuOpened; }
            // Raises a notification even when the value does not change, so assigning true again
            // after the view closed the popup still reaches bindings.
            set
            {
                _isEnvironmentMenuOpened = value;
                RaisePropertyChanged("IsEnvironmentMenuOpened");
            }
        }

        public List<MenuDataItem> EnvironmentContextMenus
        {
            get { return _environmentContextMenus; }
            set
            {
                _environmentContextMenus = value;
                RaisePropertyChanged("EnvironmentContextMenus");
            }
        }

        public bool IsEnvironmentContextMenuAvailable
        {
            get { return _isEnvironmentContextMenuAvailable; }
            set
            {
                _isEnvironmentContextMenuAvailable = value;
                RaisePropertyChanged("IsEnvironmentContextMenuAvailable");
            }
        }

        public RelayCommand OpenCommunityCommand
        {
            get
            {
                return _openCommunityCommand ?? (_openCommunityCommand = new RelayCommand(
                  () =>
                  {
                      // The locale is applied to the community address through the globalization
                      // service before the external browser opens it.
                      var communityUrl = HelpMenuHelper.ApplyLocaleToCommunityURL(ExternalUrls.COMMUNITY_URL, _localizedConstantsService.GlobalizationService);
                      _openExternalWebBrowser.OpenWebBrowser(communityUrl);
                  }));
            }
        }

        public RelayCommand OpenGettingStartedCommand
        {
            get
            {
                return _openGettingStartedCommand ?? (_openGettingStartedCommand = new RelayCommand(
                                                                                  () =>
                                                                                  {
                                                                                      var gettingStartedUrl = HelpMenuHelper.ApplyLocaleToGettingStartedURL(ExternalUrls.GETTING_STARTED_URL, _localizedConstantsService.GlobalizationService);
                                                                                      _openExternalWebBrowser.OpenWebBrowser(gettingStartedUrl);
                                                                                  }));
            }
        }

        public string ShowHideResourcesText => ShowResources ? Constants.HIDE : Constants.SHOW;

        public bool ShowResources
        {
            get => _showResources;

            set
            {
                // Returning early on an unchanged value avoids raising notifications for
                // ShowResources and for the derived button text.
                if (_showResources == value) return;
                _showResources = value;
                RaisePropertyChanged("ShowResources");
                // ShowHideResourcesText has no setter, so it is refreshed here together with the
                // flag it depends on.
                RaisePropertyChanged("ShowHideResourcesText");
            }
        }

        public RelayCommand ShowHideResourcesCommand
        {
            get
            {
                return _showHideResourcesCommand ?? (_showHideResourcesCommand = new RelayCommand(() =>
                {
                    ShowResources = !ShowResources;
                }));
            }
        }

        /// <summary>
        /// Starts true, so resources are shown and the toggle text reads HIDE at first.
        /// </summary>
        private bool _showResources = true;

        private ISmartFolderService _service;
        private IOpenExternalWebBrowserService _openExternalWebBrowser;
        private ICascadeMenuDataService _cascadeMenuService;
        private ILocalizedConstantsService _localizedConstantsService;
        private IEnvironmentService _envService;
        private ICommandManagerService _commandManagerService;
        /// <summary>
        /// Holds a deferred query over the last environment list given to SetEnvironmentInfo, not a
        /// copy.
        /// </summary>
        private IEnumerable<RestEnvironment> _connectedEnvironments;
        private bool _hasConnected;
        private bool _canCreateDataset;
        private bool _canCreateApplication;
        private bool _canCreateHyperCard;
        private bool _canCreateDataPrepCube;

        public IApplicationMenuItemViewModel MenuItemViewModel { get; set; }

        public SmartFolderCtrlViewModel(ILocalizedConstantsService localizedConstantsService, ISmartFolderService browseObjectsService, IOpenExternalWebBrowserService openExternalWebBrowser,
                                        ICascadeMenuDataService cascadeMenuService, IMessenger messenger, IEnvironmentService envService, ICommandManagerService commandManagerService)
        {
            _localizedConstantsService = localizedConstantsService;
            _service = browseObjectsService;
            _openExternalWebBrowser = openExternalWebBrowser;
            _cascadeMenuService = cascadeMenuService;
            _envService = envService;
            _commandManagerService = commandManagerService;
            // Capabilities are computed from the environments already connected before any online
            // message arrives.
            SetEnvironmentInfo(_envService.ConnectedEnvironments);

            MessengerInstance = messenger;
            // Registered without a token, so every OnlineStatusChangeMsg on this messenger reaches
            // this instance, whatever the window.
            MessengerInstance.Register<OnlineStatusChangeMsg>(this, (msg) => { UpdateOnline(msg); });
        }

        private void UpdateOnline(OnlineStatusChangeMsg onlineStatusMsg)
        {
            // Through the one-way HasConnected setter, an offline message never clears the flag
            // once it has been set.
            HasConnected = onlineStatusMsg.IsOnline;
            SetEnvironmentInfo(onlineStatusMsg.ConnectedEnvironments);
            // SetEnvironmentInfo writes the capability fields without notifying, so the five bound
            // names are raised here after the recomputation.
            RaiseCreateButtonsChanged();
        }


        private void RaiseCreateButtonsChanged()
        {
            RaisePropertyChanged("CanCreateApplication");
            RaisePropertyChanged("CanCreateDataset");
            RaisePropertyChanged("CanCreateHyperCard");
            RaisePropertyChanged("CanCreateDataPrepCube");
            RaisePropertyChanged("CanUploadScript");
        }

        private void SetEnvironmentInfo(IEnumerable<IWorkstationEnvironment> envs)
        {
            // Each environment is cast with as, and a null list leaves the query null, so the loop
            // below is skipped.
            _connectedEnvironments = envs?.Select((e) => e as RestEnvironment);
            // All flags are reset first and then OR-ed across environments, so a capability
            // disappears when no remaining environment grants it.
            _canCreateDataset = false;
            _canCreateApplication = false;
            _canCreateHyperCard = false;
            _canCreateDataPrepCube = false;
            CanUploadScript = false;

            _connectedEnvironments?.ForEach(e =>
            {
                // Example: if environment A has one project allowing CreateDataset and B has none,
                // the flag ends true after A and stays true after B.
                _canCreateDataset |= e.Children.Any(p => p.CanPerformAction(PermissibleActions.CreateDataset));
                _canCreateApplication |= e.CanPerformAction(PermissibleActions.CreateApplication);
                _canCreateHyperCard |= e.ApiStatus?.IsCardsVersionSupported() == true;
                // Both conditions must hold in the same environment. If A has a permitted project
                // but no data cube support, and B has support but no permitted project, this stays
                // false while dataset creation is true.
                _canCreateDataPrepCube |= e.Children.Any(p => p.CanPerformAction(PermissibleActions.CreateDataset)) && e.ApiStatus?.IsDataCubeVersionSupported() == true;
                // Script upload needs at least one environment whose status is Connected, whatever
                // its permissions.
                CanUploadScript |= e.Status == ConnectionStatus.Connected;
            });
        }

        public bool HasConnected
        {
            get { return _hasConnected; }
            private set
            {
                // Only a change from false to true is applied. For example, after an online
                // message sets it true, a later Initialize with hasConnected false leaves it true.
                if (_hasConnected == value || _hasConnected) return; // once connected, keep it
                _hasConnected = value;
                RaisePropertyChanged("HasConnected");
            }
        }

        public void Initialize(SmartFolder initialSmartFolder, bool hasConnected = false,
                               FileDialogType fileDialogType = FileDialogType.Default)
        {
            // The dialog type is stored before GetData runs, because the service call reads
            // FileDialogType.
            _fileDialogType = fileDialogType;
            HasConnected = hasConnected;

            // Unregistering first and registering again at the end leaves one handler after
            // repeated calls, and no status message is handled while the list is being replaced.
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            BrowseObjectList = _service.GetData(initialSmartFolder, FileDialogType, this);
            // Assigns the backing field directly: the SelectedViewObject setter would broadcast a
            // status message for the initial selection. The list goes through BrowseObjectList's
            // setter, so the grouped view is rebuilt for the new list.
            _selectedViewObject = BrowseObjectList.Find(e => e.DataItem == initialSmartFolder); // dont use SelectViewItem setter as it will send a undesired message.
            // Find returns null when the initial folder has no entry, so the view then shows no
            // selection.
            RaisePropertyChanged("SelectedViewObject");
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
        }

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Messages this instance sent itself are ignored, so its own selection change is not
            // applied twice.
            if (msg == null || msg.Sender == this) return;

            if (msg.ChangedUIElement == ChangedStatusElement.SmartFolder)
            {
                // Writing the field directly avoids sending the status message again, which would
                // bounce between views. A folder without an entry clears the selection.
                _selectedViewObject = FindBrowseViewObject((SmartFolder)msg.NewValue);
                RaisePropertyChanged("SelectedViewObject");
            }
            else if (msg.ChangedUIElement == ChangedStatusElement.MultipleUI)
            {
                var oldStatus = msg.OldValue as MainViewModelStatus;
                var newStatus = msg.NewValue as MainViewModelStatus;
                // Both values must be MainViewModelStatus objects. Otherwise the message is
                // ignored for this control.
                if (oldStatus != null && newStatus != null)
                {
                    // The selection moves only when the browse key actually changed between the
                    // old and new status.
                    if (!oldStatus.BrowseObjectKey.Equals(newStatus.BrowseObjectKey))
                    {
                        _selectedViewObject = FindBrowseViewObject(newStatus.BrowseObjectKey);
                        RaisePropertyChanged("SelectedViewObject");
                    }
                }
            }
        }

        private WidgetCollectionDataItem<SmartFolder> FindBrowseViewObject(SmartFolder smartFolder)
        {
            // Returns the first entry whose data item equals the folder by ==, or null when none
            // matches.
            return BrowseObjectList.Find(p => p.DataItem == smartFolder);
        }

        // The reason behind this is to figure out to enable buttons

        public bool CanCreateDataset
        {
            // Only SetEnvironmentInfo writes these backing fields; bindings learn of changes from
            // RaiseCreateButtonsChanged.
            get { return _canCreateDataset; }
        }

        public bool CanCreateApplication
        {
            get { return _canCreateApplication; }
        }

        public bool CanCreateHyperCard
        {
            get { return _canCreateHyperCard; }
        }

        public bool CanCreateDataPrepCube
        {
            get { return _canCreateDataPrepCube; }
        }

        /// <summary>
        /// SetEnvironmentInfo assigns this through the private setter, which raises nothing itself;
        /// notification comes from RaiseCreateButtonsChanged.
        /// </summary>
        public bool CanUploadScript { get; private set; }
    }
}
