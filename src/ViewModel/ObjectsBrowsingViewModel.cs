using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GongSolutions.Wpf.DragDrop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Workstation.Model;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Cloud;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Utils.Plugin;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Implements IDropTarget and IDragSource by forwarding each drag-and-drop call to the dossier
    /// drag service, and IDisposable to release its collection views and cancellation helper.
    /// </summary>
    public class ObjectsBrowsingViewModel : WorkstationViewModelBase, IDisposable, IObjectsBrowsingViewModel, IDropTarget, IDragSource
    {
        #region private members

        private readonly IBrowsingRestObjectService _browsingRestObjectService;
        private readonly IEnvironmentService _environmentService;
        private readonly ICloudManagerServices _cloudEnvironmentService;
        private IBroadcastOperationService _objectOperationService;
        private IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private IOpenWebBrowserService _openInternalWebBrowserService;
        private ISettings _settings;
        private IComparersService _comparerService;
        private IEditingRSDService _editingRSDService;
        /// <summary>
        /// Supplies MutexCancellationToken to every navigation and incremental content load in this
        /// class; it is disposed in Dispose(bool).
        /// </summary>
        private CancellationTokenHelper _cancellationTokenHelper;
        private ILocalizedConstantsService _localizedConstantsService;
        private IDossierDragService _dossierDragService;
        private ICommandManagerService _commandManagerService;
        private IGlobalizationService _globalizationService;
        private Uri _address;
        private IPluginManager _pluginManager;
        /// <summary>
        /// Set by RefreshBrowsingObjects while a refresh navigation runs, so that a second refresh
        /// requested meanwhile returns at once instead of starting another load.
        /// </summary>
        private bool _isRefreshing = false;
        /// <summary>
        /// Working list of environments. EnvironmentsView wraps this same list instance, so any
        /// add, remove or replace here is only visible after RaiseEnvironmentPropertyChanged
        /// refreshes that view.
        /// </summary>
        private List<IWorkstationEnvironment> _environments = new List<IWorkstationEnvironment>();

        #endregion private members

        /// <summary>
        /// When false, HandleEnvironmentChangedMessage still applies Disconnect and Delete changes
        /// but drops Add, Update, Connect and ChangeProjectSelection.
        /// </summary>
        public bool ShouldUpdateEnvironments { get; set; } = true;

        #region contructor

        /// <summary>
        /// Only stores services here; no messenger registration happens until SetInitialStatus, so
        /// messages sent before that call are not handled by this instance.
        /// </summary>
        public ObjectsBrowsingViewModel(IBrowsingRestObjectService browsingRestObjectService,
            IEnvironmentService environmentService,
            IBroadcastOperationService objectOperationService,
            IInfrastructureService infrastructureService,
            ICloudManagerServices cloudService,
            IComparersService comparerService,
            IEditingRSDService editingRSDService,
            ICoverPageManager coverPageManageService,
            ILocalizedConstantsService localizedConstantsService,
            IDossierDragService dossierDragService,
            IGlobalizationService globalizationService,
            ICommandManagerService commandManagerService,
            IPluginManager pluginManager)
        {
            _browsingRestObjectService = browsingRestObjectService;
            _editingRSDService = editingRSDService;
            _objectOperationService = objectOperationService;
            _environmentService = environmentService;
            _cloudEnvironmentService = cloudService;

            // Uses the shared messenger from the infrastructure service, so messages sent by other
            // view models with this window's id reach the handlers registered later.
            MessengerInstance = infrastructureService.Messenger;
            _openInternalWebBrowserService = infrastructureService.OpenInternalWebBrowserService;
            _openExternalWebBrowserService = infrastructureService.OpenExternalWebBrowserService;
            _settings = infrastructureService.Settings;
            _comparerService = comparerService;

            // Written to the field rather than the property, so no change notification is raised;
            // later changes arrive through UpdateSignInStatus.
            _signedUserName = _cloudEnvironmentService.LogonUserName;
            _coverPageManageService = coverPageManageService;

            _cancellationTokenHelper = new CancellationTokenHelper();
            _localizedConstantsService = localizedConstantsService;
            _dossierDragService = dossierDragService;

            _commandManagerService = commandManagerService;
            _globalizationService = globalizationService;
            _pluginManager = pluginManager;
        }

        #endregion contructor

        /// <summary>
        /// Used for failures reported by the browsing service as an AggregateException; the detail
        /// text built from all the inner exceptions goes into the expandable additional-information
        /// part of an OK-only error box.
        /// </summary>
        private void ShowErrorMessage(string message, AggregateException exceptions)
        {
            var createErrorMessageBox = new CreateMessageBoxMessage(WindowId, message, _localizedConstantsService.ERROR_CAPTION, WorkstationMessageBoxButton.OK,
                                                                    System.Windows.MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
            {
                AdditionalInformation = exceptions.GenerateErrorDetailString()
            };

            MessengerInstance.Send(createErrorMessageBox);
        }

        /// <summary>
        /// When no message is given, the exception's own text is shown and only the inner
        /// exception's details are attached. When a message is given, the whole exception's details
        /// are attached. For example, ShowErrorMessage(ex) where ex.Message is "Timeout" and there
        /// is no inner exception shows "Timeout" with empty details.
        /// </summary>
        private void ShowErrorMessage(Exception exception, string message = null)
        {
            // Cancellation comes from the shared cancellation helper or the user aborting, so no
            // box is shown for it.
            if (exception is OperationCanceledException)
                return;// Cancel operation is initiated by user.

            string additionalText = string.Empty;
            if (string.IsNullOrEmpty(message))
            {
                message = exception.Message;
                if (exception.InnerException != null)
                    additionalText = exception.InnerException.GenerateErrorDetailString();
            }
            else
            {
                additionalText = exception.GenerateErrorDetailString();
            }

            MessageBoxHelpers.PopupErrorMessage(message, WindowId, MessengerInstance, additionalText, _localizedConstantsService);
        }

        /// <summary>
        /// Adds nothing to the base behaviour; kept as an override point.
        /// </summary>
        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
        }

        /// <summary>
        /// Data object browser address
        /// </summary>
        public Uri Address
        {
            get
            {
                return _address;
            }
            set
            {
                // Skips the change notification when the same address is assigned again.
                if (_address == value)
                    return;

                _address = value;
                RaisePropertyChanged("Address");
            }
        }

        #region environment management commands.

        /// <summary>
        /// The order matters: the environment list is updated first, the empty-folder flags are
        /// recomputed from that updated list, and only then are the displayed objects refreshed
        /// against it.
        /// </summary>
        private async Task HandleEnvironmentChangedMessage(ChangeEnvironmentMessage envChangingMsg)
        {
            if (envChangingMsg.WorkstationEnvironments == null)
                return;

            var changedEnvironments = envChangingMsg.WorkstationEnvironments.Values;
            var changeType = envChangingMsg.ChangeType;
            // Disconnect and Delete pass even when ShouldUpdateEnvironments is false, so objects
            // of a removed or disconnected environment are still taken out of the view.
            if (!(ShouldUpdateEnvironments || changeType == EnvironmentAction.Disconnect || changeType == EnvironmentAction.Delete))
                return;

            DoChangeEnvironments(changedEnvironments, changeType);
            UpdateValuesForEmptyFolderBackground();
            await RefreshDisplayedBrowsingObjects(changedEnvironments, changeType);

            return;
        }

        /// <summary>
        /// Applies one environment change to _environments and to the current browsing nodes. Any
        /// exception is logged and shown but not rethrown, so the caller still recomputes the
        /// background flags and refreshes the displayed objects.
        /// </summary>
        private void DoChangeEnvironments(IEnumerable<IWorkstationEnvironment> changedEnvs, EnvironmentAction changeType)
        {
            try
            {
                switch (changeType)
                {
                    case EnvironmentAction.Delete:
                        // Remove environments.
                        foreach (IWorkstationEnvironment deletedEnv in changedEnvs)
                        {
                            // Matches by UniqueId rather than by reference, because the message
                            // carries new instances; ids not in the list are skipped.
                            int index = _environments.FindIndex(e => e.UniqueId == deletedEnv.UniqueId);
                            if (index != -1)
                                _environments.RemoveAt(index);
                        }
                        UpdateBrowsingNode(changedEnvs, changeType);
                        break;
                    case EnvironmentAction.Add:
                        // Appends the environments as received; nothing is matched against the
                        // existing entries.
                        _environments.AddRange(changedEnvs);
                        break;
                    case EnvironmentAction.Update:
                    case EnvironmentAction.Connect:
                    case EnvironmentAction.ChangeProjectSelection:
                        UpdateEnvironments(changedEnvs);
                        UpdateBrowsingNode(changedEnvs, changeType);
                        break;
                    // Disconnect keeps the environment in the list, now holding its disconnected
                    // instance, whereas Delete removes it.
                    case EnvironmentAction.Disconnect:
                        UpdateEnvironments(changedEnvs);
                        UpdateBrowsingNode(changedEnvs, changeType);
                        break;
                }

                RaiseEnvironmentPropertyChanged();
            }
            catch (Exception ex)
            {
                _logger.Error($"Error while updating environments:{changeType}\n", ex);
                ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Replaces each matching entry in place so the list keeps its order. An environment that
        /// is not already in the list is not added, even on Connect.
        /// </summary>
        private void UpdateEnvironments(IEnumerable<IWorkstationEnvironment> changedEnvironments)
        {
            // Update environments.
            foreach (IWorkstationEnvironment changedEnv in changedEnvironments)
            {
                int index = _environments.FindIndex(e => e.UniqueId == changedEnv.UniqueId);
                if (index >= 0)
                {
                    _environments[index] = changedEnv;
                }
            }
        }

        /// <summary>
        /// Repoints ParentBrowsingNode and the saved folder-mode node when they belong to a changed
        /// environment. For Delete and Disconnect they become null, which means the root. For other
        /// actions they become the new RestEnvironment instance itself, so a user who was inside a
        /// folder of that environment is moved up to the environment. A changed environment that is
        /// not a RestEnvironment also yields null.
        /// </summary>
        private void UpdateBrowsingNode(IEnumerable<IWorkstationEnvironment> changedEnvironments, EnvironmentAction changeType)
        {
            //Update the current browsingNode.
            foreach (var changedEnv in changedEnvironments)
            {
                RestEnvironment matchedEnv = (changeType == EnvironmentAction.Delete || changeType == EnvironmentAction.Disconnect) ? null : changedEnv as RestEnvironment;

                if (changedEnv.UniqueId == ParentBrowsingNode.GetEnvironment()?.UniqueId)
                {
                    // Sent before the field changes so that listeners get the old node and the new
                    // one; IsTransient is set on this status message.
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, ParentBrowsingNode, matchedEnv) { Sender = this, IsTransient = true }, WindowId);
                    // Written to the field rather than through the setter, so the setter's own
                    // broadcast and its folder-mode update do not run a second time.
                    _parentBrowsingNode = matchedEnv;
                    RaisePropertyChanged(() => ParentBrowsingNode);
                }

                if (changedEnv.UniqueId == _folderModeParentBrowsingNode.GetEnvironment()?.UniqueId)
                {
                    _folderModeParentBrowsingNode = matchedEnv;
                }
            }
        }

        /// <summary>
        /// For the Folder, None and Environments smart folders the whole view is reloaded through
        /// RefreshBrowsingObjects, which is skipped while another refresh is running. For the other
        /// smart folders the view is patched per environment: Add loads only the new environments'
        /// objects, Delete and Disconnect remove their rows, and Update, Connect and
        /// ChangeProjectSelection remove and then reload them. Any other action falls back to a
        /// full navigation.
        /// </summary>
        private async Task RefreshDisplayedBrowsingObjects(IEnumerable<IWorkstationEnvironment> changedEnvironments, EnvironmentAction changeType)
        {
            try
            {
                if (BrowsingObjectKey == SmartFolder.Folder || BrowsingObjectKey == SmartFolder.None || BrowsingObjectKey == SmartFolder.Environments)
                {
                    await RefreshBrowsingObjects(BrowsingObjectKey, ParentBrowsingNode);
                    return;
                }
                // Only RestEnvironment instances are kept, so rows are removed only for REST
                // environments in the cases below.
                var changedRestEnvironments = changedEnvironments.Where(p => p is RestEnvironment).Cast<RestEnvironment>().ToList();
                switch (changeType)
                {
                    case EnvironmentAction.Add:
                        // ShowBusy gets a callback that sets IsLoading; the using block disposes
                        // it when the load returns or throws.
                        using (var showBusy = new ShowBusy(WindowId, show => IsLoading = show))
                        {
                            await GetAndDisplayContents(changedEnvironments, BrowsingObjectKey, ParentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);
                            return;
                        }
                    case EnvironmentAction.Delete:
                    case EnvironmentAction.Disconnect:
                        // This lazy query picks the overload that removes rows directly, without
                        // the GetValidDataObjects filter that the object overload applies.
                        var viewDataItemsToRemove = BrowsingDataSourceCollection.Where(p => changedRestEnvironments.Exists(env => env.UniqueId == p.DataItem.Project.Environment.UniqueId));
                        RemoveDataObjects(viewDataItemsToRemove);
                        return;
                    case EnvironmentAction.Update:
                    case EnvironmentAction.Connect:
                    case EnvironmentAction.ChangeProjectSelection:
                        using (var showBusy = new ShowBusy(WindowId, show => IsLoading = show))
                        {
                            // First, we need remove the old items in the browsing objects of changed environments
                            // Then, we need to re-add the objects.
                            var viewDataItemsToBeRemove = BrowsingDataSourceCollection.Where(p => changedRestEnvironments.Exists(env => env.UniqueId == p.DataItem.Project.Environment.UniqueId));
                            //We should remove the references to parent browsing node.
                            RemoveDataObjects(viewDataItemsToBeRemove);
                            await GetAndDisplayContents(changedEnvironments, BrowsingObjectKey, ParentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);
                            return;
                        }
                    default:
                        await NavigationToObjectBrowsing(BrowsingObjectKey, ParentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);
                        return;
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Error while Refresh Displayed Browsing Objects data:{changeType}\n", ex);
                ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Environments asks the environment service to reload cloud environments, and Topology
        /// delegates to its own view model; the other smart folders re-run navigation for the
        /// current node.
        /// </summary>
        private async Task RefreshObjectsForSmartFolder(SmartFolder browsingObjectKey, IWorkstationContainer parentBrowsingNode)
        {
            switch (browsingObjectKey)
            {
                case SmartFolder.Environments:
                    await _environmentService.RefreshCloudEnvironments(true);
                    break;

                case SmartFolder.Topology:
                    await TopologyVM.Refresh(false);
                    break;

                default:
                    await RefreshBrowsingObjects(browsingObjectKey, parentBrowsingNode);
                    break;
            }
        }

        private async Task RefreshBrowsingObjects(SmartFolder browsingObjectKey, IWorkstationContainer parentBrowsingNode)
        {
            // Re-entrant refreshes are dropped while one is running. The flag is reset when
            // navigation ends, whether it completes or fails.
            if (_isRefreshing)
                return;
            _isRefreshing = true;
            try
            {
                await NavigationToObjectBrowsing(browsingObjectKey, parentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);
                // Raises the notification that belongs to the key: BrowsingEnvironmentObjects for
                // Environments, which makes the binding rebuild the combined list, and
                // BrowsingDataObjects for the rest.
                this.RaiseBrowsingPropertyChanged(browsingObjectKey);
            }
            finally
            {
                _isRefreshing = false;
            }
        }

        /// <summary>
        /// Raise DataGrid property changed(EnvironmentsView)
        /// </summary>
        private void RaiseEnvironmentPropertyChanged()
        {
            if (Application.Current == null)
            {
                EnvironmentsView.Refresh();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() => EnvironmentsView.Refresh());
            }
        }

        private RelayCommand _connectToNewRestEnvironmentCommand = null;

        public RelayCommand ConnectToNewRestEnvironmentCommand
        {
            get
            {
                // Created on first read and then reused, so bindings keep one command instance.
                // The false argument to MvvmLight's RelayCommand means the target of the action is
                // not kept alive by the command.
                return _connectToNewRestEnvironmentCommand ?? (_connectToNewRestEnvironmentCommand = new RelayCommand(() => ConnectToNewRestEnvironment(), false));
            }
        }

        private RelayCommand _createNewCloudCommand = null;

        public RelayCommand CreateNewCloudCommand
        {
            get
            {
                return _createNewCloudCommand ?? (_createNewCloudCommand = new RelayCommand(() => { CreateNewCloudEnvironment(); }, false));
            }
        }

        #region Environments Place Holder

        /// <summary>
        /// Fixed, non-selectable rows placed at the top of the environments list under the REST
        /// group; opening one starts the connect-to-new-REST-environment flow through
        /// OpenIWorkstationObject.
        /// </summary>
        private WidgetCollectionDataItem<IWorkstationObject> _connectNewRestEnvironmentPlaceHolder = new WidgetCollectionDataItem<IWorkstationObject>(NewRestEnvironmentPlaceHolder.GetInstance())
        {
            GroupName = Constants.REST_ENVIRONMENT_GROUP_NAME,
            IsSelectable = false
        };

        /// <summary>
        /// The cloud counterpart of the REST placeholder, shown under the cloud group; opening it
        /// opens the cloud manager page.
        /// </summary>
        private WidgetCollectionDataItem<IWorkstationObject> _createNewCloudEnvironmentPlaceHolder = new WidgetCollectionDataItem<IWorkstationObject>(NewCloudEnvironmentPlaceHolder.GetInstance())
        {
            GroupName = Constants.CLOUD_ENVIRONMENT_GROUP_NAME,
            IsSelectable = false
        };

        /// <summary>
        /// With a DTO, as when connecting to a running cloud environment, the connection window is
        /// prefilled from a new EnvironmentDTO built from it with Id set to 0. Without one, the
        /// window opens empty. The result callback is empty, so this method does nothing after
        /// sending the request.
        /// </summary>
        private void ConnectToNewRestEnvironment(EnvironmentDTO envDto = null)
        {
            CreateConnectionWindowMessage createConWindowMsg = null;
            if (envDto != null)
            {
                RestEnvironment env = new RestEnvironment(new EnvironmentDTO(envDto) { Id = 0 });
                createConWindowMsg = new CreateConnectionWindowMessage(env, msg => { });
            }
            else
            {
                createConWindowMsg = new CreateConnectionWindowMessage(msg => { });
            }
            MessengerInstance.Send(createConWindowMsg);

        }

        private void CreateNewCloudEnvironment()
        {
            // When no cloud manager is configured, the null URL is passed on to the browser
            // service as is.
            var cloudManagerURL = _settings.CloudManager?.ServerURL;
            _openInternalWebBrowserService.OpenWebBrowser(cloudManagerURL, true, WindowId, null);
        }

        #endregion Environments Place Holder

        #endregion environment management commands.

        #region workStationObject commands

        /// <summary>
        /// Entry point for GenericMessage&lt;WorkStationObjectAction&gt; sent to this window. Paste
        /// and the two new-folder actions are awaited inside RunModal. Delete, CopyTo, MoveTo and
        /// RemoveFromLibrary open a dialog and return, and their work runs later in the dialog
        /// callback. Actions not listed are ignored. Any exception is logged and shown with
        /// ERROR_GENERIC formatted with the action name.
        /// </summary>
        private async Task DoWorkStationObjectOperation(WorkStationObjectAction operation)
        {
            try
            {
                switch (operation)
                {
                    case WorkStationObjectAction.Open:
                        OpenSelectedObject();
                        break;

                    case WorkStationObjectAction.OpenInPauseMode:
                        OpenSelectedObjectInPauseMode();
                        break;

                    case WorkStationObjectAction.Delete:
                        BeginDeleteSelectedObjects();
                        break;

                    case WorkStationObjectAction.Paste:
                        await PasteCopiedObjects().RunModal(WindowId, MessengerInstance);
                        break;

                    case WorkStationObjectAction.CopyTo:
                        BeginCopyToSelectedObjects();
                        break;

                    case WorkStationObjectAction.MoveTo:
                        BeginMoveToSelectedObjects();
                        break;

                    case WorkStationObjectAction.Rename:
                        BeginRenameSelectedObjects();
                        break;

                    case WorkStationObjectAction.SelectAll:
                        SelectAllObjects(true);
                        break;

                    case WorkStationObjectAction.UnselectAll:
                        SelectAllObjects(false);
                        break;

                    case WorkStationObjectAction.NewFolder:
                        await CreateNewFolder(false).RunModal(WindowId, MessengerInstance);
                        break;

                    case WorkStationObjectAction.NewFolderFromSelected:
                        await CreateNewFolder(true).RunModal(WindowId, MessengerInstance);
                        break;

                    case WorkStationObjectAction.RemoveFromLibrary:
                        RemoveLibraryShortcut();
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Error while calling:{operation}\n", exception);
                ShowErrorMessage(exception, string.Format(_localizedConstantsService.ERROR_GENERIC, operation));
            }
        }

        /// <summary>
        /// Applies an object-operation broadcast to the displayed rows; it runs on the UI
        /// dispatcher through its registration. Each case first checks IsSuitableToSync against the
        /// current node and smart folder, so the operation only touches a view that shows the
        /// affected objects. Failures are only logged, because this path has no user action to
        /// report to.
        /// </summary>
        private void SyncWorkStationObjectOperation(DataObjectOperation objectOperation)
        {
            try
            {
                switch (objectOperation.OperationType)
                {
                    #region workstationout property changed for WorkStationData object

                    case WorkStationObjectAction.Delete:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        { RemoveDataObjects(objectOperation.SourceList); }
                        break;

                    case WorkStationObjectAction.Paste:
                    case WorkStationObjectAction.NewFolder:
                    case WorkStationObjectAction.New:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            // The folder's cached children are extended along with the view, so a
                            // later visit to that folder shows the new objects without a fetch.
                            InsertNewDataObjects(objectOperation.TargetList);
                            (ParentBrowsingNode as RestFolder)?.AddChildren(objectOperation.TargetList);
                        }
                        break;

                    case WorkStationObjectAction.Update:
                        //Update is an old rest service api for cataloging certified object
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            // Update is applied as remove-then-insert, so the replaced objects
                            // take the new DTOs and are regrouped by the current ArrangeBy.
                            RemoveDataObjects(objectOperation.SourceList);
                            InsertNewDataObjects(objectOperation.TargetList);
                            (ParentBrowsingNode as RestFolder)?.AddChildren(objectOperation.TargetList);
                        }
                        break;

                    // When this view shows the source folder (ExpectedParentBrowsingNode), the
                    // moved objects are removed; when it shows the destination, the targets are
                    // added. Paths are reset and the selection is re-announced even if the view is
                    // not affected, since moved objects may still be displayed or selected
                    // elsewhere in it.
                    case WorkStationObjectAction.MoveTo:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            if (object.Equals(ParentBrowsingNode, objectOperation.ExpectedParentBrowsingNode))
                            {
                                RemoveDataObjects(objectOperation.SourceList);
                            }
                            else
                            {
                                InsertNewDataObjects(objectOperation.TargetList);
                                (ParentBrowsingNode as RestFolder)?.AddChildren(objectOperation.TargetList);
                            }
                        }
                        //Update the path of object.
                        ResetPathsRestObjects(objectOperation.SourceList);
                        NotifySelectionChanged(SelectedObjects);
                        break;

                    case WorkStationObjectAction.Rename:
                        //Should be sync for all browsing objects, object's displayed properties changed.
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            // Renamed objects keep their rows; their DTOs are swapped and their
                            // groups recomputed, and the folder's children are told their
                            // properties changed.
                            UpdateRestObjects(objectOperation.SourceList, objectOperation.TargetList);
                            (ParentBrowsingNode as RestFolder)?.RaiseChildrenPropertyChanged();
                        }
                        break;

                    case WorkStationObjectAction.Certify:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            UpdateRestObjects(objectOperation.SourceList, objectOperation.TargetList);
                        }
                        break;

                    case WorkStationObjectAction.Decertify:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            UpdateRestObjects(objectOperation.SourceList, objectOperation.TargetList);
                        }
                        break;

                    #endregion workstationout property changed for WorkStationData object

                    case WorkStationObjectAction.UpdateLocalFile:
                        if (objectOperation.IsSuitableToSync(ParentBrowsingNode, BrowsingObjectKey))
                        {
                            // Refreshes cover pages of local files in place, matched by Id.
                            UpdateLocalFiles(objectOperation.SourceList);
                        }
                        break;

                    default:
                        return;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Error while syncing views:{objectOperation}\n", exception);
            }
        }

        /// <summary>
        /// Only RestObject items take part; other selected items are dropped. The save-file dialog
        /// is anchored on the first of them, and its callback copies the whole selection into the
        /// chosen container through DoCopyToSelectedContainer. The file name returned by the dialog
        /// is not used.
        /// </summary>
        private void BeginCopyToSelectedObjects()
        {
            var selectedObjects = SelectedObjects.Select(p => p.DataItem).Where(p => p is RestObject)?.ToList();
            if (selectedObjects.Count == 0)
            {
                _logger.Error($"The move to operation is called by mistake. We should not enter here because no object is selected to copy to.");
                return;
            }

            RestObject firstObject = selectedObjects.First() as RestObject;
            var fileDialogMessage = new CreateSaveFileDialogMessage(WindowId, firstObject, async (parentNode, fileName) =>
            {
                await DoCopyToSelectedContainer(parentNode as IRestContainer, selectedObjects).RunModal(WindowId, MessengerInstance);
            });

            //Set customization caption
            fileDialogMessage.CustomizeButtonCaption = _localizedConstantsService.COPYTO_BUTTON_CAPTION;
            //Keep source window status
            fileDialogMessage.SourceWindowStatus = new MainViewModelStatus()
            {
                BrowseObjectKey = SmartFolder.Folder,
                ArrangeBy = this.ArrangeBy,
                SortBy = this.SortValue.Sort,
                IsAscending = this.SortValue.IsAscending,
                ParentBrowsingNode = this.ParentBrowsingNode
            };
            MessengerInstance.Send(fileDialogMessage);
        }

        /// <summary>
        /// Same dialog flow as copy-to, but the callback asks the service to move the RestObject
        /// selection into the chosen container; the resulting MoveTo broadcast then updates both
        /// views.
        /// </summary>
        private void BeginMoveToSelectedObjects()
        {
            var selectedObjects = SelectedObjects.Select(p => p.DataItem as RestObject).Where(p => p != null)?.ToList();
            if (selectedObjects.Count == 0)
            {
                _logger.Error($"The move to operation is called by mistake. We should not enter here because no object is selected to move.");
                return;
            }

            RestObject firstObject = selectedObjects.First();
            var fileDialogMessage = new CreateSaveFileDialogMessage(WindowId, firstObject, async (parentNode, fileName) =>
            {
                await _browsingRestObjectService.MoveRestObjectToAnotherFolder(selectedObjects, parentNode as IRestContainer, WindowId).RunModal(WindowId, MessengerInstance);
            });

            //Set customization caption
            fileDialogMessage.CustomizeButtonCaption = _localizedConstantsService.MOVETO_BUTTON_CAPTION;
            //Keep source window status
            fileDialogMessage.SourceWindowStatus = new MainViewModelStatus()
            {
                BrowseObjectKey = SmartFolder.Folder,
                ArrangeBy = this.ArrangeBy,
                SortBy = this.SortValue.Sort,
                IsAscending = this.SortValue.IsAscending,
                ParentBrowsingNode = this.ParentBrowsingNode
            };
            MessengerInstance.Send(fileDialogMessage);
        }

        /// <summary>
        /// Builds the confirmation text from the number of RestObjects selected: one uses
        /// DeleteObjectWarning with that object's name, more uses DELETE_OBJECTS_WARNING with the
        /// count. For example, three objects give the plural message formatted with 3.
        /// </summary>
        private void BeginDeleteSelectedObjects()
        {
            var restObjects = SelectedObjects.Select(p => p.DataItem as RestObject).Where(p => p != null).ToList();
            int selectedCount = restObjects.Count();
            if (selectedCount == 0)
            {
                _logger.Error($"The delete operation is called by mistake. We should not enter here");
                return;
            }

            var firstObject = restObjects.First();
            string messageBoxContent = selectedCount == 1 ? string.Format(_localizedConstantsService.DeleteObjectWarning, firstObject.Name) : string.Format(_localizedConstantsService.DELETE_OBJECTS_WARNING, selectedCount);

            // The object list is captured before the box opens, so a selection change while it is
            // open does not alter what gets deleted; only an OK result starts the deletion.
            var messageBox = new CreateMessageBoxMessage(async (result) =>
            {
                if (result == WorkstationMessageBoxResult.OK)
                {
                    await _browsingRestObjectService.DeleteRestObjects(restObjects, WindowId).RunModal(WindowId, MessengerInstance);
                }
            },
            WindowId,
            messageBoxContent,
            _localizedConstantsService.INFO_CAPTION,
            WorkstationMessageBoxButton.OKCancel,
            System.Windows.MessageBoxImage.Warning,
            WorkstationMessageBoxResult.Cancel,
            WorkstationMessageBoxResult.OK);

            MessengerInstance.Send(messageBox);
        }

        /// <summary>
        /// Opens only when exactly one row is selected; zero or several rows are logged and nothing
        /// opens.
        /// </summary>
        private void OpenSelectedObject()
        {
            var selectedItems = SelectedObjects;
            int selectedCount = selectedItems.Count();
            if (selectedCount == 0)
            {
                _logger.Error($"The open operation is called by mistake. We should not enter here");
                return;
            }
            else if (selectedCount > 1)
            {
                _logger.Error($"Opening of multiple objects not supported at this time.");
                return;
            }

            var dataObject = selectedItems.First().DataItem;
            OpenIWorkstationObject(dataObject);
        }

        /// <summary>
        /// Uses only the first selected row. Only Dossier and LocalFile types support pause mode;
        /// any other type, or no selection, is logged.
        /// </summary>
        private void OpenSelectedObjectInPauseMode()
        {
            var dataObject = SelectedObjects?.FirstOrDefault()?.DataItem;
            switch (dataObject?.WorkstationObjectType)
            {
                case ClientObjectType.Dossier:
                case ClientObjectType.LocalFile:
                    (dataObject as IDossierObject).OpenDossierInPauseMode(WindowId, MessengerInstance, _environments);
                    break;

                default:
                    _logger.Fatal($"Should not be here. Currently, we just support opening dossier in pause mode!");
                    break;
            }
        }

        /// <summary>
        /// Puts every selected row into edit mode. Committing the edit writes RenameText, whose
        /// setter then calls DoRenameSelectedObjects.
        /// </summary>
        private void BeginRenameSelectedObjects()
        {
            var dataObjects = SelectedObjects.ToList();
            dataObjects?.ForEach(p => p.IsEditing = true);
        }

        private void DoRenameSelectedObjects()
        {
            // The service calls this back with the objects whose rename failed, and their rows are
            // put back into edit mode. The search runs over the filtered view, so rows hidden by a
            // search are not found.
            Action<List<IWorkstationObject>> forceEditFailedObjects = failedObjectList =>
            {
                var browsingObjects = BrowsingDataObjects.Cast<WidgetCollectionDataItem<IWorkstationObject>>();
                failedObjectList.ForEach(failedObject =>
                {
                    var widgetItem = browsingObjects.FirstOrDefault(browsingObject => browsingObject.DataItem.Equals(failedObject));
                    if (widgetItem != null)
                    {
                        widgetItem.IsEditing = true;
                    }
                });

            };

            // Only RestObjects are renamed; all of them get the same RenameText value.
            var restObjects = SelectedObjects.Select(p => p.DataItem as RestObject).Where(p => p != null)?.ToList();
            _browsingRestObjectService.RenameRestObjects(restObjects, RenameText, forceEditFailedObjects, WindowId);
        }

        /// <summary>
        /// Pastes what the broadcast service holds as copied objects into the current node. Pasting
        /// at the root or into an environment is refused, since projects cannot be pasted. Returns
        /// the service's list of pasted objects, or null when refused.
        /// </summary>
        private async Task<List<IWorkstationObject>> PasteCopiedObjects()
        {
            var sourceList = _objectOperationService.CopiedObjects;
            if (sourceList == null || sourceList.Count == 0)
            {
                _logger.Error($"The paste operation is called by mistake. We should not enter here");
                return null;
            }

            if (ParentBrowsingNode == null || ParentBrowsingNode is IWorkstationEnvironment)
            {
                _logger.Error($"The paste operation is called by mistake. We don't support paste project.");
                return null;
            }

            // Copied items that are not RestObjects become null in this projection.
            return await _browsingRestObjectService.PasteRestObjects(sourceList.Select(p => p as RestObject), ParentBrowsingNode as IRestContainer, WindowId);
        }

        /// <summary>
        /// Rejects a null target and environments; the error box text here is built inline rather
        /// than taken from the localized constants.
        /// </summary>
        private async Task<List<IWorkstationObject>> DoCopyToSelectedContainer(IRestContainer parentContainer, List<IWorkstationObject> selectedObjects)
        {
            if (parentContainer == null || parentContainer is IWorkstationEnvironment)
            {
                var errorMsg = $"The copy to operation is cancelled. Because the selected container({parentContainer?.GetType().FullName}) is unsupported.";
                this.MessengerInstance.Send(new CreateMessageBoxMessage(WindowId, errorMsg, _localizedConstantsService.ERROR_CAPTION, WorkstationMessageBoxButton.OK,
                                                                       System.Windows.MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK));
                return null;
            }

            return await _browsingRestObjectService.PasteRestObjects(selectedObjects.Select(p => p as RestObject), parentContainer, WindowId);
        }

        /// <summary>
        /// Creates an empty folder in the current node and, when moveSelected is true and rows are
        /// selected, moves the selected RestObjects into it. The new row arrives later through the
        /// sync message, so the code looks for it up to five times with 100 ms pauses, about half a
        /// second at most. When it is found, the row is selected and put into edit mode for naming.
        /// </summary>
        private async Task CreateNewFolder(bool moveSelected)
        {
            RestFolder newFolderDataObject = await _browsingRestObjectService.CreateEmptyFolder(ParentBrowsingNode as IRestContainer, WindowId);
            if (newFolderDataObject != null)
            {
                if (moveSelected && !SelectedObjects.IsEmpty())
                {
                    var selectedObjects = SelectedObjects.Select(p => p.DataItem as RestObject)?.ToList();
                    if (selectedObjects.Count > 0)
                    {
                        await _browsingRestObjectService.MoveRestObjectToAnotherFolder(selectedObjects, newFolderDataObject, WindowId);
                    }
                }

                //Refresh 5 times( maybe the data item has not been added into dataObjects).
                for (int tryTimes = 5; tryTimes > 0; tryTimes--)
                {
                    var rowNode = BrowsingDataObjects.Cast<WidgetCollectionDataItem<IWorkstationObject>>().FirstOrDefault(p => p.DataItem.Equals(newFolderDataObject));
                    if (rowNode != null)
                    {
                        rowNode.IsSelected = true;
                        rowNode.IsEditing = true;
                        break;
                    }
                    else
                    {
                        await Task.Delay(100);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the given rows from the view on the UI dispatcher, then detaches each RestObject
        /// from its parent node's cached children so a later visit to that folder does not show it
        /// again.
        /// </summary>
        private void RemoveDataObjects(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> dataItemsToRemove)
        {
            Predicate<WidgetCollectionDataItem<IWorkstationObject>> canBeRemoved = p => dataItemsToRemove.Any(deleteItem => deleteItem.Equals(p));

            WorkstationDispatcher.Invoke(() => BrowsingDataObjects?.RemoveAll(canBeRemoved));

            dataItemsToRemove.ForEach(p =>
            {
                if (p.DataItem is RestObject restObject)
                {
                    restObject.RemoveFromParentNode();
                }
            });
        }

        /// <summary>
        /// Unlike the row overload, this first keeps only objects that belong to the current view
        /// (GetValidDataObjects) and matches rows by DataItem equality; it returns early when none
        /// qualify.
        /// </summary>
        private void RemoveDataObjects(IEnumerable<IWorkstationObject> dataObjects)
        {
            var deletedDataObjects = GetValidDataObjects(dataObjects);
            int validCountOfDataObjects = deletedDataObjects.Count();
            if (validCountOfDataObjects == 0)
                return;

            BrowsingDataObjects.RemoveAll<WidgetCollectionDataItem<IWorkstationObject>>(p => deletedDataObjects.Any(deleteItem => deleteItem.Equals(p.DataItem)));
            deletedDataObjects.ForEach(p =>
            {
                if (p is RestObject restObject)
                {
                    restObject.RemoveFromParentNode();
                }
            });
        }

        /// <summary>
        /// Returns true only when at least one object passes GetValidDataObjects and is added;
        /// GetAndDisplayContents relies on this to decide whether partial loading has started. The
        /// group name is computed once, at insertion, from the current ArrangeBy; for example,
        /// under ByName an object named "Sales" goes into group "S".
        /// </summary>
        private bool InsertNewDataObjects(List<IWorkstationObject> dataObjects, bool isNewItemsSelected = false)
        {
            if (dataObjects == null)
                return false;

            var validObjects = GetValidDataObjects(dataObjects);
            int validCount = validObjects.Count();
            if (validCount == 0)
                return false;

            // Only the new rows end up selected, because every existing row is deselected first.
            if (isNewItemsSelected)
            {
                SelectAllObjects(false);
            }

            LinqSelector groupNameGenerator = this.GetGroupBySelector(ArrangeBy);
            BrowsingDataObjects?.AddItems(validObjects.Select(p => new WidgetCollectionDataItem<IWorkstationObject>(p) {
                GroupName = groupNameGenerator(p),
                IsSelected = isNewItemsSelected}).ToList());

            return true;
        }

        /// <summary>
        /// For each LocalFileInfo the cover page is refreshed through the manager, then copied
        /// together with the preview DTO onto the displayed instance that has the same Id. Other
        /// object types are skipped silently.
        /// </summary>
        private void UpdateLocalFiles(List<IWorkstationObject> sourceList)
        {
            if (sourceList == null || sourceList.Count == 0)
            {
                _logger.Error("Try to update local files failed, while input error.");
                return;
            }

            for (int i = 0; i < sourceList.Count; i++)
            {
                if (sourceList[i] is LocalFileInfo source)
                {
                    CoverPageManageService.UpdateLocalCoverPage(source);
                    var target = BrowsingDataSourceCollection.FirstOrDefault(p => source.Id.Equals(p.DataItem.Id))?.DataItem as LocalFileInfo;
                    if (target != null)
                    {
                        target.CoverPage = source.CoverPage;
                        target.PreviewObjectDTO = source.PreviewObjectDTO;
                    }
                }
            }
        }

        /// <summary>
        /// Calls ResetPaths on the displayed instance equal to each moved RestObject; other types
        /// are logged and skipped.
        /// </summary>
        private void ResetPathsRestObjects(List<IWorkstationObject> sourceList)
        {
            if (sourceList != null)
            {
                foreach (var item in sourceList)
                {
                    if (item is RestObject source)
                    {
                        var miniNode = BrowsingDataSourceCollection.FirstOrDefault(p => source.Equals(p.DataItem));
                        if (miniNode != null)
                        {
                            (miniNode.DataItem as RestObject).ResetPaths();
                        }
                    }
                    else
                    {
                        _logger.Error("We only support resetting path for RestObject at present");
                    }
                }
            }
        }

        /// <summary>
        /// Source and target lists are paired by index: row i's object takes target i's
        /// EVRELORObjectDTO and has its group recomputed. For example, a rename from "Alpha" to
        /// "Beta" under ByName moves the row from group "A" to group "B". Null lists or lists of
        /// different lengths abort the whole update.
        /// </summary>
        private void UpdateRestObjects(List<IWorkstationObject> sourceList, List<IWorkstationObject> targetList)
        {
            if (sourceList == null || targetList == null || sourceList.Count != targetList.Count)
            {
                _logger.Error("Try to update data objects failed, while input error.");
                return;
            }

            if (BrowsingDataObjects.Count == 0)
            {
                _logger.Warn("Try to update data object, but there is no browsing objects. The update is cancelled.");
                return;
            }

            var groupNameGenerator = GetGroupBySelector(ArrangeBy);
            for (int i = 0; i < sourceList.Count; i++)
            {
                if (sourceList[i] is RestObject source && targetList[i] is RestObject target)
                {
                    var miniNode = BrowsingDataSourceCollection.FirstOrDefault(p => source.Equals(p.DataItem));
                    if (miniNode != null)
                    {
                        var restObject = miniNode.DataItem as RestObject;
                        restObject.EVRELORObjectDTO = target.EVRELORObjectDTO;
                        miniNode.GroupName = groupNameGenerator(restObject);
                    }
                }
                else
                {
                    _logger.Error("We only support rename WorkStationDataObject at present");
                }
            }
        }

        /// <summary>
        /// In Folder or None mode with a current node, an object is valid when it is a RestObject
        /// whose parent has the node's UniqueId, a project whose environment is the node, or any
        /// local file. At the root, only projects that are valid for the key qualify. Other smart
        /// folders use IsValidType. The result is a lazy query, so counting and then enumerating it
        /// evaluates the filter twice.
        /// </summary>
        private IEnumerable<IWorkstationObject> GetValidDataObjects(IEnumerable<IWorkstationObject> dataObjects)
        {
            IEnumerable<IWorkstationObject> validDataObjects = new List<IWorkstationObject>();
            switch (BrowsingObjectKey)
            {
                case SmartFolder.None:
                case SmartFolder.Folder:
                    if (ParentBrowsingNode != null)
                    {
                        validDataObjects = dataObjects.Where(p => ParentBrowsingNode.UniqueId == (p as RestObject)?.ParentDataObject?.UniqueId
                                                                    || ParentBrowsingNode.UniqueId == (p as IWorkstationProject)?.Environment?.UniqueId
                                                                    || p is ILocalFileInfo);
                    }
                    else
                    { validDataObjects = dataObjects.Where(p => p.IsValidType(BrowsingObjectKey) && (p.WorkstationObjectType == ClientObjectType.RestProject || p.WorkstationObjectType == ClientObjectType.LocalProject)); }
                    break;

                default:
                    validDataObjects = dataObjects.Where(p => p.IsValidType(BrowsingObjectKey));
                    break;
            }

            return validDataObjects;
        }

        /// <summary>
        /// Reads the source collection, so rows hidden by the search filter change state too.
        /// Placeholder rows are forced to unselected whatever the argument, and the new selection
        /// is announced afterwards.
        /// </summary>
        private void SelectAllObjects(bool isSelected = true)
        {
            var browsingItems = BrowsingDataObjects?.SourceCollection.Cast<WidgetCollectionDataItem<IWorkstationObject>>();
            foreach (var item in browsingItems)
            {
                //Place holders can never be selected.
                if (item.DataItem is WorkstationEnvironmentPlaceHolderBase)
                {
                    item.IsSelected = false;
                }
                else
                {
                    item.IsSelected = isSelected;
                }
            }

            NotifySelectionChanged(SelectedObjects);
        }

        /// <summary>
        /// Acts on the first selected library shortcut only. The confirmation uses Remove and
        /// Cancel buttons with the extra text expanded, and only a Remove result triggers the
        /// service call.
        /// </summary>
        private void RemoveLibraryShortcut()
        {
            var restLibraryShortcut = SelectedObjects?.FirstOrDefault(p => p.DataItem is RestLibraryShortcut)?.DataItem as RestLibraryShortcut;
            if (restLibraryShortcut == null)
            {
                _logger.Error("The remove operation should not enter here");
                return;
            }

            string messageBoxContent = string.Format(_localizedConstantsService.RemoveShortcutConfirmMessage, restLibraryShortcut.Name);

            var messageBox = new CreateMessageBoxMessage(async (result) =>
            {
                if (result == WorkstationMessageBoxResult.Remove)
                {
                    await _browsingRestObjectService.RemoveShortcutFromLibrary(restLibraryShortcut, WindowId).RunModal(WindowId, MessengerInstance);
                }
            },
            WindowId,
            messageBoxContent,
            _localizedConstantsService.INFO_CAPTION,
            WorkstationMessageBoxButton.RemoveCancel,
            System.Windows.MessageBoxImage.Warning,
            WorkstationMessageBoxResult.Cancel,
            WorkstationMessageBoxResult.OK)
            {
                AdditionalInformation = _localizedConstantsService.RemoveShortcutFromLibraryAdditionalMessage,
                IsAdditionInformationExpanded = true
            };

            MessengerInstance.Send(messageBox);
        }

        #endregion workStationObject commands

        #region Message Handlers

        /// <summary>
        /// Handles status messages for this window. Messages this instance sent itself are ignored,
        /// which keeps its own broadcasts from looping back, and IsActive drops sort or search
        /// changes that do not apply to the current smart folder. Any exception is logged and
        /// shown.
        /// </summary>
        private async Task HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            if (msg == null || msg.Sender == this || !IsActive(msg))
                return;

            try
            {
                switch (msg.ChangedUIElement)
                {
                    // Change parent node.
                    case ChangedStatusElement.ParentBrowsingNode:
                        // Written to the field rather than through the setter, so the change is
                        // not broadcast again to the sender.
                        _parentBrowsingNode = msg.NewValue as IWorkstationContainer;
                        await NavigationToObjectBrowsing(BrowsingObjectKey, _parentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);

                        //Update the current node in folder tree.
                        FolderModeParentBrowsingNode = _parentBrowsingNode;
                        break;

                    // Change organizations === SmartFolder
                    case ChangedStatusElement.SmartFolder:
                        //Deselect All objects first
                        SelectAllObjects(false);
                        SmartFolder newSmartFolder = (SmartFolder)msg.NewValue;
                        // Must run before BrowsingObjectKey is assigned, because UpdateParentNode
                        // compares the new folder with the old key. The key setter then starts
                        // navigation with the node it leaves.
                        UpdateParentNode(newSmartFolder);
                        BrowsingObjectKey = newSmartFolder;
                        break;

                    // Change groupby
                    case ChangedStatusElement.ArrangeBy:
                        // A missing old value is treated as ByEnvironment.
                        var oldValue = msg.OldValue != null ? (ArrangeBy)msg.OldValue : ArrangeBy.ByEnvironment;
                        this.ArrangeBy = (ArrangeBy)msg.NewValue;

                        // If the sort order for old and new group is different, we sort the objects again.
                        // Otherwise, just rearrange the items since all items are already sorted.
                        if (this.IsGroupSortOrderAscending(oldValue) != this.IsGroupSortOrderAscending(this.ArrangeBy))
                        {
                            this.SortObjects(this.SortValue, this.ArrangeBy);
                        }
                        break;

                    // Change sortby
                    case ChangedStatusElement.SortBy:
                        this.SortValue = (SortByOrder)msg.NewValue;
                        break;

                    // Change search key words.
                    case ChangedStatusElement.SearchBy:
                        this.SearchValue = (KeyValuePair<string, SearchOptions>)msg.NewValue;
                        break;

                    case ChangedStatusElement.MultipleUI:
                        var newStatus = msg.NewValue as MainViewModelStatus;
                        // Rows are deselected only when the smart folder changes. SetStatus is
                        // started without awaiting, so this handler returns before the navigation
                        // ends.
                        if (newStatus?.BrowseObjectKey != BrowsingObjectKey)
                        {
                            //Deselect All objects first
                            SelectAllObjects(false);
                        }

                        SetStatus(newStatus).RunAsyncNoAwait();
                        break;

                    // Refresh all data
                    case ChangedStatusElement.Refresh:
                        SmartFolder oldObjectKey = (SmartFolder)msg.OldValue;
                        SmartFolder newObjectKey = (SmartFolder)msg.NewValue;
                        // A refresh applies only when the sender's smart folder matches; a refresh
                        // request for another smart folder is ignored.
                        if (oldObjectKey == newObjectKey)
                        {
                            await RefreshObjectsForSmartFolder(BrowsingObjectKey, ParentBrowsingNode);
                        }
                        break;

                    case ChangedStatusElement.StatusInfo:
                        break;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Error while updating the interface:{msg.ChangedUIElement} to :{msg.NewValue} from: {msg.OldValue}\n", exception);
                ShowErrorMessage(exception);
            }
        }

        /// <summary>
        /// Sort changes are ignored while Certificates is shown, and search changes while
        /// UserManagement is shown; every other message passes.
        /// </summary>
        private bool IsActive(MainViewModelStatusChangedMsg msg)
        {
            if (msg.ChangedUIElement == ChangedStatusElement.SortBy)
            {
                return BrowsingObjectKey != SmartFolder.Certificates;
            }
            else if (msg.ChangedUIElement == ChangedStatusElement.SearchBy)
            {
                return BrowsingObjectKey != SmartFolder.UserManagement;
            }
            return true;
        }

        /// <summary>
        /// Set status for browsing objects view model,ex:grouping status,sorting status,smart folder status.
        /// </summary>
        private async Task SetStatus(MainViewModelStatus newStatus)
        {
            // Sort, arrange, node and key are written to their fields so that the setters'
            // regrouping, resorting and navigation do not run. A single navigation then builds the
            // view from these values. SearchValue goes through its setter so the filter is
            // reapplied.
            _sortValue = new SortByOrder(newStatus.SortBy, newStatus.IsAscending);
            _arrangeBy = newStatus.ArrangeBy;
            _parentBrowsingNode = newStatus.ParentBrowsingNode;
            RaisePropertyChanged(() => ParentBrowsingNode);
            this.SearchValue = newStatus.SearchBy;
            _browsingObjectKey = newStatus.BrowseObjectKey;
            RaisePropertyChanged(() => BrowsingObjectKey);
            await NavigationToObjectBrowsing(_browsingObjectKey, _parentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken);

            //while key==folder != new browsingkey but they have same parentBrowsingNode
            FolderModeParentBrowsingNode = _parentBrowsingNode;
        }

        /// <summary>
        /// Keeps the folder-mode position across smart folder switches. For example, at folder A in
        /// Folder mode, switching to Dossiers saves A, broadcasts A to null and clears the node.
        /// Switching back to Folder broadcasts null to A and restores it. Nothing happens when the
        /// folder is unchanged.
        /// </summary>
        private void UpdateParentNode(SmartFolder newSmartFolder)
        {
            if (newSmartFolder != _browsingObjectKey)
            {
                //entering folder mode
                if (newSmartFolder == SmartFolder.Folder)
                {
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, _parentBrowsingNode, _folderModeParentBrowsingNode) { Sender = this, IsTransient = true }, WindowId);
                    _parentBrowsingNode = _folderModeParentBrowsingNode;
                    RaisePropertyChanged(() => ParentBrowsingNode);
                }
                else
                {
                    //Save current parentBrowsingNode for folder mode while leaving folder mode
                    if (_browsingObjectKey == SmartFolder.Folder)
                    {
                        _folderModeParentBrowsingNode = _parentBrowsingNode;
                    }

                    //Clear parentBrsowsingNode to get root for the new smartFolder mode
                    if (_parentBrowsingNode != null)
                    {
                        MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, _parentBrowsingNode, null) { Sender = this, IsTransient = true }, WindowId);
                        _parentBrowsingNode = null;

                        RaisePropertyChanged(() => ParentBrowsingNode);
                    }
                }
            }
        }

        #endregion Message Handlers

        #region ViewModel Property

        private string _renameText;

        /// <summary>
        /// Every non-empty value renames the selected RestObjects right away; an empty or null
        /// value is only stored and announced.
        /// </summary>
        public string RenameText
        {
            get
            {
                return _renameText;
            }
            set
            {
                _renameText = value;
                RaisePropertyChanged(() => RenameText);

                if (!string.IsNullOrEmpty(_renameText))
                {
                    DoRenameSelectedObjects();
                }
            }
        }

        private bool _isLoading;

        /// <summary>
        /// Setting false also clears IsPartiallyLoaded, so the next load starts inserting batches
        /// directly again.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                if (value == false)
                {
                    IsPartiallyLoaded = false;
                }
                RaisePropertyChanged("IsLoading");
            }
        }

        private bool _isPartiallyLoaded;

        public bool IsPartiallyLoaded
        {
            get
            {
                return _isPartiallyLoaded;
            }
            set
            {
                _isPartiallyLoaded = value;
                RaisePropertyChanged("IsPartiallyLoaded");
            }
        }

        private ListCollectionView _browsingDataObjects;

        /// <summary>
        /// The getter creates an empty view grouped by GroupName on first use. The setter applies
        /// the current search filter to the incoming view before storing it, then raises the change
        /// for the property that belongs to the current key, which is BrowsingEnvironmentObjects in
        /// Environments mode. A null value is stored without filtering.
        /// </summary>
        public ListCollectionView BrowsingDataObjects
        {
            get
            {
                if (_browsingDataObjects == null)
                { _browsingDataObjects = new ListCollectionView(new List<WidgetCollectionDataItem<IWorkstationObject>>()); _browsingDataObjects.GroupDescriptions.Add(new PropertyGroupDescription("GroupName")); }
                return _browsingDataObjects;
            }
            set
            {
                if (value != null)
                {
                    value = FilterObjects(SearchValue.Key, SearchValue.Value, value);
                }
                _browsingDataObjects = value;
                RaiseBrowsingPropertyChanged(BrowsingObjectKey);
            }
        }

        //only for tool function, no modification is allowed.
        public IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> BrowsingDataSourceCollection
        {
            get
            {
                return BrowsingDataObjects.SourceCollection.Cast<WidgetCollectionDataItem<IWorkstationObject>>();
            }
        }

        private void RaiseBrowsingPropertyChanged(SmartFolder currentKey)
        {
            if (currentKey == SmartFolder.Environments)
            {
                RaisePropertyChanged("BrowsingEnvironmentObjects");
            }
            else
            {
                RaisePropertyChanged("BrowsingDataObjects");
            }
        }

        private ListCollectionView _browsingEnvironmentObjects;

        /// <summary>
        /// Rebuilt on every read: the reused list is cleared, the two placeholders are added, then
        /// the environment rows visible in BrowsingDataObjects, and the view is refreshed. Each
        /// BrowsingEnvironmentObjects notification therefore makes the binding rebuild it. The cast
        /// to List holds because the view is always built over a List.
        /// </summary>
        public ListCollectionView BrowsingEnvironmentObjects
        {
            get
            {
                if (_browsingEnvironmentObjects == null)
                {
                    _browsingEnvironmentObjects = new ListCollectionView(new List<WidgetCollectionDataItem<IWorkstationObject>>());
                    _browsingEnvironmentObjects.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
                }

                //combine the place holders and the environments to one
                var combinedEnvironmentsList = (List<WidgetCollectionDataItem<IWorkstationObject>>)_browsingEnvironmentObjects.SourceCollection;
                combinedEnvironmentsList.Clear();

                combinedEnvironmentsList.AddRange(EnvironmentsPlaceHolderList);
                combinedEnvironmentsList.AddRange(BrowsingDataObjects.Cast<WidgetCollectionDataItem<IWorkstationObject>>().Where(p => p.DataItem is IWorkstationEnvironment));

                _browsingEnvironmentObjects.Refresh();
                return _browsingEnvironmentObjects;
            }
        }

        private List<WidgetCollectionDataItem<IWorkstationObject>> _environmentsPlaceHolderList;

        private List<WidgetCollectionDataItem<IWorkstationObject>> EnvironmentsPlaceHolderList
        {
            // Lazily fixes the order: the REST placeholder first, then the cloud one.
            get { return _environmentsPlaceHolderList ?? (_environmentsPlaceHolderList = new List<WidgetCollectionDataItem<IWorkstationObject>> { _connectNewRestEnvironmentPlaceHolder, _createNewCloudEnvironmentPlaceHolder }); }
        }

        private SmartFolder _browsingObjectKey;

        /// <summary>
        /// The setter is private and ignores the same value. A change starts a cloud environment
        /// refresh that is not awaited, and a navigation for the new key with the current node that
        /// runs without being awaited. SetStatus writes the field directly to avoid this.
        /// </summary>
        public SmartFolder BrowsingObjectKey
        {
            get
            {
                return _browsingObjectKey;
            }
            private set
            {
                if (_browsingObjectKey == value)
                    return;

                _browsingObjectKey = value;
                RaisePropertyChanged("BrowsingObjectKey");
                _environmentService.RefreshCloudEnvironments(true);

                NavigationToObjectBrowsing(_browsingObjectKey, _parentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
            }
        }

        private IWorkstationContainer _parentBrowsingNode;

        /// <summary>
        /// Used by NavigationCommand and the folder tree. A change also moves the folder-mode node
        /// (in Folder mode only) and broadcasts the new node with a null old value and without
        /// IsTransient. The other paths in this class write the field directly so they can choose
        /// their own broadcast.
        /// </summary>
        public IWorkstationContainer ParentBrowsingNode
        {
            get
            {
                return _parentBrowsingNode;
            }
            private set
            {
                if (_parentBrowsingNode == value)
                    return;

                _parentBrowsingNode = value;
                //If ParentBrowsingNode is folder,it means from folder-mode updates to super node.
                FolderModeParentBrowsingNode = value;
                RaisePropertyChanged("ParentBrowsingNode");
                MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.ParentBrowsingNode, null, value) { Sender = this }, WindowId);
            }
        }

        private IWorkstationContainer _folderModeParentBrowsingNode;

        //Only update it from super node.
        private IWorkstationContainer FolderModeParentBrowsingNode
        {
            set
            {
                if (BrowsingObjectKey != SmartFolder.Folder || _folderModeParentBrowsingNode == value)
                    return;

                _folderModeParentBrowsingNode = value;
                RaisePropertyChanged("FolderTreeCurrentBrowsingNode");
            }
        }

        //Only update it from folder tree.
        public IWorkstationContainer FolderTreeCurrentBrowsingNode
        {
            get
            {
                return _folderModeParentBrowsingNode;
            }
            set
            {
                if (_folderModeParentBrowsingNode == value)
                    return;

                if (value == null)
                    return;

                _folderModeParentBrowsingNode = value;
                ClearSearchKeywords();
                ParentBrowsingNode = value;
                NavigationToObjectBrowsing(this.BrowsingObjectKey, ParentBrowsingNode, _cancellationTokenHelper.MutexCancellationToken).RunAsyncNoAwait();
                RaisePropertyChanged("FolderTreeCurrentBrowsingNode");
            }
        }

        /// <summary>
        /// Resets the keyword to empty with default options and tells other view models for this
        /// window, such as the filter bar, with a transient SearchBy message.
        /// </summary>
        private void ClearSearchKeywords()
        {
            SearchValue = new KeyValuePair<string, SearchOptions>(string.Empty, SearchOptions.Default);
            //Notify other viewModels like filterBarViewmodels
            MainViewModelStatusChangedMsg msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SearchBy, null, SearchValue) { Sender = this, IsTransient = true };
            MessengerInstance.Send(msg, this.WindowId);
        }

        private ArrangeBy _arrangeBy;

        /// <summary>
        /// Regroups the existing rows and reassigns the view through the BrowsingDataObjects
        /// setter, which reapplies the filter and raises the change.
        /// </summary>
        public ArrangeBy ArrangeBy
        {
            get
            {
                return _arrangeBy;
            }
            private set
            {
                if (_arrangeBy == value)
                    return;

                _arrangeBy = value;
                BrowsingDataObjects = GroupObjects(value, BrowsingDataObjects);
            }
        }

        private SortByOrder _sortValue = new SortByOrder(SortBy.None, true);

        /// <summary>
        /// The private setter is used by the status handler and the sort command; a new value
        /// rebuilds the view's comparer through SortObjects.
        /// </summary>
        public SortByOrder SortValue
        {
            get
            {
                return _sortValue;
            }
            private set
            {
                if (_sortValue == value)
                {
                    return;
                }
                _sortValue = value;
                SortObjects(SortValue, ArrangeBy);
            }
        }

        /// <summary>
        /// Filled from the plugin manager in SetInitialStatus; NavigationCommand looks up an editor
        /// in it by plugin object type.
        /// </summary>
        public List<PluginObjectEditorDTO> PluginObjectEditors { get; set; } = new List<PluginObjectEditorDTO>();

        private KeyValuePair<string, SearchOptions> _searchValue;

        /// <summary>
        /// Ignores a value equal in both keyword and options, and deselects all rows on a change.
        /// FilterObjects replaces the view's Filter delegate, so the second call's keyword is the
        /// one that stays. The field is written directly, so the BrowsingDataObjects setter does
        /// not filter a third time.
        /// </summary>
        public KeyValuePair<string, SearchOptions> SearchValue
        {
            get
            {
                return _searchValue;
            }
            private set
            {
                if (_searchValue.Key == value.Key && _searchValue.Value == value.Value)
                    return;

                _searchValue = value;
                SelectAllObjects(false);
                //filter again - remove the old filter and apply the new filter
                _browsingDataObjects = FilterObjects(string.Empty, SearchOptions.Default, _browsingDataObjects);
                _browsingDataObjects = FilterObjects(value.Key, value.Value, _browsingDataObjects);
                RaiseBrowsingPropertyChanged(BrowsingObjectKey);

                RaisePropertyChanged("SearchValue");
            }
        }

        #endregion ViewModel Property

        #region Commands

        private RelayCommand<object> _selectionChangedCommand;

        public RelayCommand<object> SelectionChangedCommand
        {
            get
            {
                return _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<object>(selectedCollection =>
                                                                                                        {
                                                                                                            // The view passes its SelectedItems list; only rows
                                                                                                            // of the widget item type are counted.
                                                                                                            var selectedItems = (selectedCollection as System.Collections.IList).OfType<WidgetCollectionDataItem<IWorkstationObject>>();
                                                                                                            NotifySelectionChanged(selectedItems);
                                                                                                        },
                                                                                                        false));
            }
        }

        /// <summary>
        /// Set while FilterOutEnvironmentPlaceHolder deselects placeholders. The selection event
        /// that this causes sees the flag, skips notifying and clears it; the outer handler clears
        /// it again after notifying.
        /// </summary>
        private bool _isUpdatingWhileEnvironmentSelectionChanged;

        private RelayCommand<object> _environmentsSelectionChangedCommand;

        public RelayCommand<object> EnvironmentSelectionChangedCommand
        {
            get
            {
                return _environmentsSelectionChangedCommand ?? (_environmentsSelectionChangedCommand = new RelayCommand<object>(selectedCollection =>
                                                                                                        {
                                                                                                            var selectedItems = ((System.Collections.IList)selectedCollection).Cast<WidgetCollectionDataItem<IWorkstationObject>>();
                                                                                                            //While the model is updating it's also causing the environment selection to change,
                                                                                                            //which is then causing the model to update again.
                                                                                                            //To prevent that it will refuse to notify if the source item is an Env place holder.
                                                                                                            if (!_isUpdatingWhileEnvironmentSelectionChanged)
                                                                                                            {
                                                                                                                selectedItems = FilterOutEnvironmentPlaceHolder(selectedItems);
                                                                                                                this.NotifySelectionChanged(selectedItems);
                                                                                                            }
                                                                                                            _isUpdatingWhileEnvironmentSelectionChanged = false;
                                                                                                        },
                                                                                                            false));
            }
        }

        /// <summary>
        /// With a non-empty set, the selected data items are sent to this window and the status
        /// line shows the count against the rows in the filtered view, for example 2 of 10. An
        /// empty set may only mean that placeholders were filtered out, so the selection is
        /// re-counted from the main view. If nothing is selected there, an empty selection and an
        /// empty status are sent. Failures are only logged.
        /// </summary>
        private void NotifySelectionChanged(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedItems)
        {
            try
            {
                var count = selectedItems.Count();
                if (count > 0)
                {
                    var changeSelectionMsg = new BrowsingSelectionChangedMsg()
                    { SelectedObjects = selectedItems.Select(item => item.DataItem).ToList() };
                    MessengerInstance.Send(changeSelectionMsg, WindowId);
                    var infoText = string.Format(_localizedConstantsService.ITEMS_SELECTED_INFO, count, BrowsingDataObjects.Count);
                    MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.StatusInfo, null, infoText) { Sender = this }, WindowId);
                }
                else if (count == 0)
                {
                    var numSelected = this.SelectedObjects.Count();
                    if (this.BrowsingDataObjects.Count == 0 || numSelected == 0)
                    {
                        MessengerInstance.Send(new BrowsingSelectionChangedMsg(), WindowId);
                        MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.StatusInfo, null, string.Empty) { Sender = this }, WindowId);
                    }
                    else
                    {
                        var infoText = string.Format(_localizedConstantsService.ITEMS_SELECTED_INFO, numSelected, BrowsingDataObjects.Count);
                        MessengerInstance.Send(new MainViewModelStatusChangedMsg(ChangedStatusElement.StatusInfo, null, infoText) { Sender = this }, WindowId);
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Failed to notify selection changed", exception);
            }
        }

        private RelayCommand _selectAllCommand;

        public RelayCommand SelectAllCommand
        {
            get
            {
                // Calls SelectAllObjects with its default argument, so it selects.
                return _selectAllCommand ?? (_selectAllCommand = new RelayCommand(() => SelectAllObjects(), false));
            }
        }

        /// <summary>
        /// Filters out env place holders, since they are contained in the data context for , i.e listcollection for binding to UI control,
        /// i.e list box !
        /// </summary>
        /// <param name="selectedItems"></param>
        /// <returns></returns>
        private IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> FilterOutEnvironmentPlaceHolder(IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> selectedItems)
        {
            //Dont use this to modify the selection list since it will do so as a backing list and will not be changed on the other thread!
            var itemsToDeselect = selectedItems.Where(p => p.DataItem is WorkstationEnvironmentPlaceHolderBase).ToList();
            //Use this to deseclect these items, please note that this updates the act selection list( selectedItems ) and also the UI!
            _isUpdatingWhileEnvironmentSelectionChanged = true;
            itemsToDeselect.ForEach(p => p.IsSelected = false);

            // Returned lazily, so the placeholder test runs again when the caller enumerates.
            return selectedItems.Where(p => !(p.DataItem is WorkstationEnvironmentPlaceHolderBase));
        }

        public IEnumerable<WidgetCollectionDataItem<IWorkstationObject>> SelectedObjects
        {
            get
            {
                // A lazy query over the filtered view: rows hidden by a search are never counted
                // as selected, and each enumeration reads the current state.
                return this.BrowsingDataObjects?.Cast<WidgetCollectionDataItem<IWorkstationObject>>()?.Where(p => p.IsSelected);
            }
        }

        #endregion Commands

        #region Initialize data in the view model.

        /// <summary>
        /// Sets the authorization and passes it to the context menu, initializes the child view
        /// models that exist, and replaces the environment list. The status message registration is
        /// removed before SetStatus and added back after it, so status messages do not interleave
        /// with the initial navigation. The other registrations are removed before being added, so
        /// a repeated call does not register handlers twice.
        /// </summary>
        public async Task SetInitialStatus(IReadOnlyList<IWorkstationEnvironment> environments, MainViewModelStatus newStatus = null, OperationAuthorization authorization = OperationAuthorization.Default)
        {
            OperationAuthorization = authorization;
            if (this.ContextMenuViewModel != null)
            {
                this.ContextMenuViewModel.OperationAuthorization = authorization;
            }

            if (UserManagementCtrlViewModel != null)
            {
                this.UserManagementCtrlViewModel.Initialize(environments);
            }

            if (TopologyVM != null)
            {
                this.TopologyVM.Initialize(environments);
            }

            if (CertificatesVM != null)
            {
                this.CertificatesVM.Initialize(environments);
            }

            if (LicenseVM != null)
            {
                this.LicenseVM.Initialize(environments);
            }

            _environments.Clear();
            _environments.AddRange(environments);
            UpdateValuesForEmptyFolderBackground();
            RaiseEnvironmentPropertyChanged();

            //Reset FolderModeParentBrowsingNode
            this._folderModeParentBrowsingNode = null;
            this.MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this);
            //Set initial status,it'll trigger grow operations
            if (newStatus == null)
            {
                // Without a given status, the view starts on Applications at the root, grouped by
                // environment and sorted by name.
                newStatus = new MainViewModelStatus();
                newStatus.BrowseObjectKey = SmartFolder.Applications;
                newStatus.ArrangeBy = ArrangeBy.ByEnvironment;
                newStatus.SortBy = SortBy.ByName;
                newStatus.ParentBrowsingNode = null;
            }

            PluginObjectEditors = _pluginManager.GetObjectEditorDTOs().ToList();
            await SetStatus(newStatus);
            // Registered with the window id as token, so only status messages sent for this window
            // arrive.
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, async msg => await HandleUIChangedMsg(msg));
            MessengerInstance.Unregister<GenericMessage<WorkStationObjectAction>>(this);
            MessengerInstance.Unregister<DataObjectOperation>(this);
            MessengerInstance.Unregister<ChangeEnvironmentMessage>(this);
            MessengerInstance.Unregister<GenericMessage<CloudEnvironmentAction>>(this);

            //global operation
            MessengerInstance.Register<GenericMessage<WorkStationObjectAction>>(this, WindowId, async msg =>
            {
                await DoWorkStationObjectOperation(msg.Content);
            });

            // Runs synchronously on the UI dispatcher, because the sync handler changes
            // collections bound to the view.
            MessengerInstance.Register<DataObjectOperation>(this, WindowId, operation =>
                    {
                        WorkstationDispatcher.Invoke(() =>
                        {
                            SyncWorkStationObjectOperation(operation);
                        });
                    });

            // Registered without a token, so environment changes sent without one reach every
            // instance.
            MessengerInstance.Register<ChangeEnvironmentMessage>(this, async msg =>
            {
                await HandleEnvironmentChangedMessage(msg);
            });

            // Two registrations split the cloud messages: the untokened one (such as DoSignOut's
            // broadcast) updates the signed-in name in all instances, while messages sent with
            // this window's id run the sign-in or sign-out itself. MvvmLight delivers a message
            // only to recipients registered with the same token, so the broadcast does not trigger
            // another sign-out.
            MessengerInstance.Register<GenericMessage<CloudEnvironmentAction>>(this, msg => UpdateSignInStatus(msg));
            MessengerInstance.Register<GenericMessage<CloudEnvironmentAction>>(this, WindowId, async msg =>
            {
                await DoSignCloudOperation(msg.Content);
            });
        }

        /// <summary>
        /// AreAnyConnectedEnvironments counts only connected REST environments; maintenance mode is
        /// checked across all environments. When all connected REST environments share one owner
        /// name, that name becomes the user for My Folder. For example, two connected environments
        /// both owned by "admin" give a distinct list of one, so "admin". Different owners or none
        /// give null. The field is written directly, so no change is announced for UserForMyFolder.
        /// </summary>
        private void UpdateValuesForEmptyFolderBackground()
        {
            var restEnvs = _environments.Where(e => e.WorkstationObjectType == ClientObjectType.RestEnvironment).Cast<RestEnvironment>().Where(e => e.Status == ConnectionStatus.Connected).ToList();
            AreAnyConnectedEnvironments = restEnvs.Count() > 0;

            AreAnyMaintenanceModeEnvironments = _environments.Any(e => e.Status == ConnectionStatus.MaintenanceMode);

            var users = restEnvs.Select(e => e.Owner?.Name).Distinct().ToList();
            if (users.Count() == 1)
            {
                _userForMyFolder = users[0];
            }
            else
            {
                _userForMyFolder = null;
            }
        }

        #endregion Initialize data in the view model.

        #region context menu

        public OperationAuthorization OperationAuthorization
        {
            get { return _operationAuthorization; }
            private set { _operationAuthorization = value; }
        }

        private OperationAuthorization _operationAuthorization;

        private RelayCommand<object> _navigationCommand;

        /// <summary>
        /// Runs on double-click or breadcrumb selection. A breadcrumb ancestor is first resolved to
        /// a node of the folder tree. Outside the Environments smart folder a container is entered:
        /// the node is set and broadcast, the search is cleared and navigation is awaited. Anything
        /// else, including environments in Environments mode, is opened unless
        /// OpenOperationDisabled is set. With DoubleClickToChooseEnabled, the dialog is closed
        /// afterwards.
        /// </summary>
        public RelayCommand<object> NavigationCommand
        {
            get
            {
                return _navigationCommand ?? (_navigationCommand = new RelayCommand<object>(async dataObject =>
                {
                    if (dataObject is RestAncestor)
                    {
                        dataObject = FindMatchedNodeOfFolderTree((RestAncestor)dataObject);
                    }

                    if (dataObject is IWorkstationContainer && (BrowsingObjectKey != SmartFolder.Environments))
                    {
                        IWorkstationContainer navigateNode = (IWorkstationContainer)dataObject;
                        ParentBrowsingNode = navigateNode;
                        ClearSearchKeywords();
                        await NavigationToObjectBrowsing(this.BrowsingObjectKey, navigateNode, _cancellationTokenHelper.MutexCancellationToken);
                    }
                    else
                    {
                        if (!OperationAuthorization.HasFlag(OperationAuthorization.OpenOperationDisabled) && dataObject is IWorkstationObject)
                        {
                            IWorkstationObject workstationObject = (IWorkstationObject)dataObject;
                            // A plugin editor registered for the object's type takes precedence
                            // when it names an item and CanDoubleClickExecute agrees; otherwise
                            // the built-in open below is used.
                            var editor = PluginObjectEditors.FirstOrDefault(x => x.ObjectType == PluginTypesHelper.GetPluginObjectType(workstationObject.WorkstationObjectType));
                            if (!string.IsNullOrWhiteSpace(editor?.Item))
                            {
                                var pluginId = editor.PackageId;
                                var menu = _pluginManager.GetMenuItemDTO(pluginId, editor.Item);
                                if(await DataEditorHelpers.CanDoubleClickExecute(workstationObject, menu, MessengerInstance, WindowId))
                                {
                                    var wd = _pluginManager.GetWindowInfoDTO(pluginId, menu.WindowKey);
                                    workstationObject.OpenIWorkstationObjectWithPlugin(menu, MessengerInstance, WindowId, wd);
                                }
                                else
                                {
                                    OpenIWorkstationObject(workstationObject);
                                }
                            }
                            else
                            {
                                OpenIWorkstationObject(workstationObject);
                            }
                        }

                        if (OperationAuthorization.HasFlag(OperationAuthorization.DoubleClickToChooseEnabled))
                        {
                            CloseDialogCommand?.Execute(null);
                        }
                    }
                }, false));
            }
        }

        /// <summary>
        /// Dispatches opening by object type. REST environments are connected without awaiting,
        /// placeholders start their create or connect flows, datasets, cubes, charts and grids open
        /// a data editor window, documents and shortcuts go to the external browser. Local folders
        /// and unlisted types do nothing.
        /// </summary>
        private void OpenIWorkstationObject(IWorkstationObject dataObject)
        {
            var objectType = dataObject.WorkstationObjectType;

            switch (objectType)
            {
                case ClientObjectType.RestEnvironment:
                    RestEnvironment restEnv = (RestEnvironment)dataObject;
                    _environmentService.ConnectToEnvironment(restEnv, _windowId).RunAsyncNoAwait();
                    break;

                case ClientObjectType.CloudEnvironment:
                    ConnectToCloudEnvironment(dataObject);
                    break;

                case ClientObjectType.CloudEnvPlaceHolder:
                    CreateNewCloudEnvironment();
                    break;

                case ClientObjectType.RestEnvPlaceHolder:
                    ConnectToNewRestEnvironment();
                    break;

                case ClientObjectType.Dossier:
                case ClientObjectType.LocalFile:
                    (dataObject as IDossierObject).OpenDossier(WindowId, MessengerInstance, _environments);
                    break;

                case ClientObjectType.Dataset:
                case ClientObjectType.Cube:
                case ClientObjectType.AppSchemaCube:
                    CreateDossierByDatasetOrReport(dataObject as RestObject);
                    break;

                case ClientObjectType.ReportServicesDocument:
                    OpenRSD(dataObject as RestObject);
                    break;

                case ClientObjectType.Chart:
                case ClientObjectType.Grid:
                    CreateDossierByDatasetOrReport(dataObject as RestObject);
                    break;

                case ClientObjectType.LibraryShortcut:
                    OpenRestLibraryShortcut(dataObject as RestLibraryShortcut);
                    break;

                case ClientObjectType.LocalFolder:
                    break;

                case ClientObjectType.HyperCard:
                    dataObject.OpenHyperCardEditor(WindowId, MessengerInstance);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only a running cloud environment can be connected to, through the prefilled connection
        /// window; a provisioning one shows an information box, and other states do nothing.
        /// </summary>
        private void ConnectToCloudEnvironment(IWorkstationObject dataObject)
        {
            var cloudEnv = (CloudEnvironment)dataObject;
            switch (cloudEnv.EnvironmentState)
            {
                case CloudEnvironmentState.Running:
                    ConnectToNewRestEnvironment(cloudEnv.EnvironmentDTO);
                    break;

                case CloudEnvironmentState.Provisioning:
                    var createMsg = new CreateMessageBoxMessage(WindowId, _localizedConstantsService.CANNOT_CONNECT_WHILE_PROVISIONING, _localizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.OK,
                                                        System.Windows.MessageBoxImage.Information, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK);
                    this.MessengerInstance.Send(createMsg);
                    break;
            }
        }

        /// <summary>
        /// Busy is shown for this window before the editor request is sent, and the editor's
        /// callback hides it.
        /// </summary>
        private void CreateDossierByDatasetOrReport(RestObject restObject)
        {
            if (restObject == null)
            {
                _logger.Fatal("There is a dataset's client object type but not be created as RestObject.");
                return;
            }

            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), WindowId);
            var createDossierMsg = new CreateDataObjectEditorWindowMessage((newObject) => { MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), WindowId); }, new List<RestObject>() { restObject })
            {
                ParentWindowId = WindowId,
                AvailableEnvironments = _environments
            };
            MessengerInstance.Send(createDossierMsg);
        }

        /// <summary>
        /// Only exceptions raised before the browser task starts, such as while building the link,
        /// are caught here; the browser call itself is not awaited.
        /// </summary>
        private void OpenRSD(RestObject restObject)
        {
            try
            {
                var rsdLink = _editingRSDService.GetRSDLink(restObject);
                var envDto = restObject.Project.EnvironmentDTO;

                //Use cookie to avoid repeated authentication.
                _openExternalWebBrowserService.OpenWebBrowser(envDto, rsdLink, true, WindowId, restObject.Name).RunAsyncNoAwait();
            }
            catch (Exception ex)
            {
                string message = string.Format(_localizedConstantsService.TRY_OPEN_RSD_FAILED, restObject?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// An empty publish link is thrown as ArgumentNullException into the catch below, so it
        /// gets the same error box as other failures. Failures of the browser task arrive through
        /// the RunAsyncNoAwait callback. Both paths choose the dossier or document failure text
        /// from IsDossier.
        /// </summary>
        private void OpenRestLibraryShortcut(RestLibraryShortcut libraryShortcut)
        {
            try
            {
                string linkToLibraryShortcut = libraryShortcut.PublishLink;
                if (string.IsNullOrEmpty(linkToLibraryShortcut))
                {
                    throw new ArgumentNullException(nameof(libraryShortcut.PublishLink));
                }

                var envDto = (libraryShortcut.Project as RestProject).EnvironmentDTO;
                //Use cookie to avoid repeated authentication.
                _openExternalWebBrowserService.OpenWebBrowser(envDto, linkToLibraryShortcut, true, WindowId, libraryShortcut.Name).RunAsyncNoAwait(ex =>
                {
                    string message = string.Format(libraryShortcut.IsDossier ? _localizedConstantsService.TRY_OPEN_DOSSIER_FAILED : _localizedConstantsService.TRY_OPEN_RSD_FAILED, libraryShortcut?.Name);
                    MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
                });
            }
            catch (Exception ex)
            {
                string message = string.Format(libraryShortcut.IsDossier ? _localizedConstantsService.TRY_OPEN_DOSSIER_FAILED : _localizedConstantsService.TRY_OPEN_RSD_FAILED, libraryShortcut?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, message, WindowId, MessengerInstance);
            }
        }

        /// <summary>
        /// These forward to the context menu view model and are null when it is not set.
        /// </summary>
        public RelayCommand CopyCommand => ContextMenuViewModel?.CopyCommand;
        public RelayCommand PasteCommand => ContextMenuViewModel?.PasteCommand;
        public RelayCommand RenameCommand => ContextMenuViewModel?.RenameCommand;
        public RelayCommand CloseDialogCommand { get; set; }
        public RelayCommand DeleteCommand => ContextMenuViewModel?.DeleteCommand;

        private RelayCommand<string> _sortByPropertyNameCommand;

        /// <summary>
        /// Maps a column's property name to SortBy; names that do not parse are ignored. Clicking
        /// the current column reverses its direction, Certified starts descending, and any other
        /// new column starts ascending. For example, ByName ascending clicked again becomes ByName
        /// descending.
        /// </summary>
        public RelayCommand<string> SortByPropertyNameCommand
        {
            get
            {
                return _sortByPropertyNameCommand ?? (_sortByPropertyNameCommand = new RelayCommand<string>(
                    p =>
                    {
                        if (Enum.TryParse<SortBy>(p, out SortBy sort))
                        {
                            bool isAscending = this.SortValue.IsAscending;
                            if (sort == this.SortValue.Sort)
                            {
                                isAscending = !this.SortValue.IsAscending;
                            }
                            else if (sort == SortBy.Certified)
                            {
                                //By default,certified should be ascending and then (ascending /descending)turning.
                                isAscending = false;
                            }
                            else
                            {
                                isAscending = true;
                            }
                            SortByOrder sortByOrder = new SortByOrder(sort, isAscending);
                            // The message is sent before the local update; this instance's own
                            // handler ignores it because Sender is this, so the assignment below
                            // is what applies here.
                            var msg = new MainViewModelStatusChangedMsg(ChangedStatusElement.SortBy, this.SortValue, sortByOrder) { Sender = this };
                            MessengerInstance.Send(msg, WindowId);
                            //Immediately update current sortValue without waiting for msg handling
                            this.SortValue = sortByOrder;
                        }
                    }));
            }
        }

        #endregion context menu

        #region environment management

        private ListCollectionView _environmentsView;

        /// <summary>
        /// Wraps _environments itself, sorted by Name and filtered to containers; changes to the
        /// list need RaiseEnvironmentPropertyChanged to show.
        /// </summary>
        public ListCollectionView EnvironmentsView
        {
            get
            {
                if (_environmentsView == null)
                {
                    _environmentsView = new ListCollectionView(_environments);
                    _environmentsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    _environmentsView.Filter = e => e is IWorkstationContainer;
                }
                return _environmentsView;
            }
        }

        private bool _areAnyConnectedEnvironments;

        public bool AreAnyConnectedEnvironments
        {
            get
            {
                return _areAnyConnectedEnvironments;
            }
            set
            {
                if (value != _areAnyConnectedEnvironments)
                {
                    _areAnyConnectedEnvironments = value;
                    RaisePropertyChanged("AreAnyConnectedEnvironments");
                }
            }
        }

        private bool _areAnyMaintenanceModeEnvironments;

        public bool AreAnyMaintenanceModeEnvironments
        {
            get
            {
                return _areAnyMaintenanceModeEnvironments;
            }
            set
            {
                if (value != _areAnyMaintenanceModeEnvironments)
                {
                    _areAnyMaintenanceModeEnvironments = value;
                    RaisePropertyChanged("AreAnyMaintenanceModeEnvironments");
                }
            }
        }

        private string _userForMyFolder;

        public string UserForMyFolder
        {
            get
            {
                return _userForMyFolder;
            }
            set
            {
                if (value != _userForMyFolder)
                {
                    _userForMyFolder = value;
                    RaisePropertyChanged("UserForMyFolder");
                }
            }
        }

        /// <summary>
        /// Given to the browsing service as its error callback; it logs the inner-exception count
        /// with the smart folder and shows LOAD_OBJECTS_FAILED with the details.
        /// </summary>
        private void ErrorCallbackForBrowsing(AggregateException exceptions)
        {
            _logger.ErrorFormat("{0} exceptions catched when try to get the browsing objects of {1} smart folder.", exceptions, exceptions.InnerExceptions.Count, BrowsingObjectKey);
            ShowErrorMessage(_localizedConstantsService.LOAD_OBJECTS_FAILED, exceptions);
        }

        /// <summary>
        /// Replaces the view with a fresh, empty one that carries the current sort and grouping,
        /// then loads it; the previous rows and their selection are discarded. Going through the
        /// BrowsingDataObjects setter applies the search filter and shows the empty list before
        /// data arrives.
        /// </summary>
        private async Task NavigationToObjectBrowsing(SmartFolder browseObjectKey, IWorkstationContainer parentNode, CancellationToken token)
        {
            if (_environments == null)
            {
                _logger.DebugFormat("Try to navigate to {0} before the environment set. Skip this.", browseObjectKey.ToString());
                return;
            }

            using (var showBusy = new ShowBusy(WindowId, show => IsLoading = show))
            {
                BrowsingDataObjects = GetListWithSortAndArrangeDefinition(SortValue, ArrangeBy);
                await GetAndDisplayContents(_environments, browseObjectKey, parentNode, token);
                return;
            }
        }

        /// <summary>
        /// Loads objects for one smart folder and inserts them as they arrive. The first batch with
        /// at least one valid object is inserted at once, which makes the view show content early.
        /// Later batches are cached and flushed in blocks, and the rest is flushed at the end. For
        /// example, batches of 300, 800 and 400 give an immediate 300, then a cache of 800 that
        /// grows to 1200 and is inserted when loading finishes. A cancelled token stops both the
        /// callback and the final flush.
        /// </summary>
        private async Task GetAndDisplayContents(IEnumerable<IWorkstationEnvironment> environments, SmartFolder browseObjectKey, IWorkstationContainer parentNode, CancellationToken token)
        {
            IEnumerable<RestEnvironment> restEnvironments = null;
            var cachedPartialResults = new List<IWorkstationObject>(1024);
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack = (list) =>
            {
                //Do nothing while task was canceled. This could happen while try to fast switch different smart folders.
                if (token.IsCancellationRequested || list.IsEmpty())
                    return;

                if (!IsPartiallyLoaded)
                {
                    IsPartiallyLoaded = InsertNewDataObjects(list.ToList());
                }
                else
                {
                    // The check runs before adding, so a cache of over 1000 is flushed and the new
                    // batch starts the next cache.
                    if (cachedPartialResults.Count > 1000)
                    {
                        //Do cache worker.
                        InsertNewDataObjects(cachedPartialResults);
                        cachedPartialResults.ClearSync();
                    }
                    cachedPartialResults.AddRangeSync(list);
                }
            };

            switch (browseObjectKey)
            {
                case SmartFolder.Folder:
                case SmartFolder.Applications:

                    // At the root, the children of every container environment that is not
                    // disconnected are shown, which means its projects.
                    if (parentNode == null)
                    {
                        //Get environment nodes.
                        var results = environments.Where(e => e is IWorkstationContainer && e.Status != ConnectionStatus.Disconnected).SelectMany(c => ((IWorkstationContainer)c).Children).ToList();
                        InsertNewDataObjects(results);
                    }
                    else
                    {
                        // The fetched children are stored on the matched tree node and on the
                        // current node if that is a different instance, so both reflect the same
                        // contents.
                        parentNode = FindMatchedNodeOfFolderTree(parentNode);
                        var objects = await GetObjectsBasedOnParent(parentNode, token);
                        if (parentNode != null)
                        {
                            parentNode.ReplaceChildren(objects);
                            if (ParentBrowsingNode != parentNode && ParentBrowsingNode != null)
                            {
                                ParentBrowsingNode.ReplaceChildren(objects);
                            }
                        }
                        InsertNewDataObjects(objects);
                    }
                    break;

                case SmartFolder.Environments:
                    // Every environment except the local one is listed; the environments view adds
                    // its placeholders when it is read.
                    var localEnvironmentsGroup = environments.Where(e => !(e.WorkstationObjectType == ClientObjectType.LocalEnvironment)).Cast<IWorkstationObject>().ToList();
                    InsertNewDataObjects(localEnvironmentsGroup);
                    break;

                case SmartFolder.Dossiers:
                    // When LocalEnvironment has been personalized
                    bool isContained = environments.Any(p => p is LocalEnvironment);
                    Task localObj = Task.CompletedTask;
                    if (isContained)
                    {
                        localObj = LoadLocalObjects(token, partialResultCallBack);
                    }

                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    Task restObj = _browsingRestObjectService.GetDossiers(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    await Task.WhenAll(localObj, restObj);
                    break;

                case SmartFolder.Reports:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    await _browsingRestObjectService.GetReports(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    break;

                case SmartFolder.Documents:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    await _browsingRestObjectService.GetDocuments(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    break;

                case SmartFolder.Datasets:
                case SmartFolder.DataPrep:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    await _browsingRestObjectService.GetDatasets(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    break;

                case SmartFolder.HyperCards:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    await _browsingRestObjectService.GetHyperCards(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    break;

                case SmartFolder.MyLibrary:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    await _browsingRestObjectService.GetLibraryContents(restEnvironments, partialResultCallBack, ErrorCallbackForBrowsing, token);

                    break;

                case SmartFolder.Scripts:
                    restEnvironments = environments.Where(p => p is RestEnvironment).Cast<RestEnvironment>();
                    // Scripts covers two object types, Python scripts and Jupyter notebooks,
                    // loaded through the generic object query.
                    await _browsingRestObjectService.GetObjects(restEnvironments, new List<ClientObjectType>() { ClientObjectType.PythonScript, ClientObjectType.JupyterNotebook }, partialResultCallBack, ErrorCallbackForBrowsing, token);
                    break;

                case SmartFolder.UserManagement:
                    // Nothing is loaded here for UserManagement.
                    break;

                default:
                    _logger.DebugFormat("Unknown type({0}) to browsing. Ignore it.", browseObjectKey.ToString());
                    return;
            }

            if (token.IsCancellationRequested)
            {
                _logger.DebugFormat("Navigation to browsing objects({0}) canceled", browseObjectKey.ToString());
                return;
            }

            // Flushes what is left in the cache; when no batch ever added a valid object, the
            // cache is not inserted.
            if (IsPartiallyLoaded)
            {
                InsertNewDataObjects(cachedPartialResults);
            }
        }

        private async Task LoadLocalObjects(CancellationToken token, Action<IEnumerable<IWorkstationObject>> partialResultCallBack)
        {
            await _browsingRestObjectService.FetchContentOfLocalProject(LocalDataObjectHelper.GetLocalProject(), token, partialResultCallBack);
        }

        /// <summary>
        /// When user goes to smart folder from a folder,we find match node in a folder tree.
        /// For instance,user was browsing Project's folder1 then he switch to smart folder,all objects from folder1 will be displayed.
        /// Then user switches to an environment under dossier smart folder and clicks it.
        /// We search in environment's children to find match node and continue to fetch it's objects.
        /// </summary>
        private IWorkstationContainer FindMatchedNodeOfFolderTree(IWorkstationContainer parentNode)
        {
            IWorkstationContainer matchedContainer = null;

            if (parentNode is RestObject)
            {
                matchedContainer = ((RestObject)parentNode).ParentDataObject?.ChildrenContainers.FirstOrDefault(p => parentNode.Id.Equals(p.Id));
            }
            else if (parentNode is RestProject)
            {
                matchedContainer = ((RestEnvironment)parentNode.Project.Environment)?.ChildrenContainers.FirstOrDefault(p => parentNode.Id.Equals(p.Id));
            }
            else if (parentNode is RestAncestor)
            {
                IWorkstationContainer container = this.FindParentNodeInFolderTree(parentNode.Id, (_folderModeParentBrowsingNode as RestObject)?.ParentDataObject);
                //The folder tree doesn't contain current browsing node.
                //We create one empty folder for the next step( to get the child node).
                if (container == null)
                {
                    container = new RestFolder(parentNode.Project as RestProject, new FolderDTO(ObjectSubtype.Folder) { Name = parentNode.Name, Id = parentNode.Id });
                }

                matchedContainer = container;
            }
            return matchedContainer ?? parentNode;
        }

        /// <summary>
        /// Walks up the parent chain, checking each level's child containers for the id; it returns
        /// null once a level has no RestObject parent.
        /// </summary>
        private IWorkstationContainer FindParentNodeInFolderTree(string id, IWorkstationContainer parentNode)
        {
            if (parentNode == null)
            {
                return null;
            }

            var ret = parentNode?.ChildrenContainers.FirstOrDefault(p => id.Equals(p.Id)) ?? FindParentNodeInFolderTree(id, (parentNode as RestObject)?.ParentDataObject);
            return ret;
        }

        /// <summary>
        /// REST containers are fetched from the service, and a failure is shown and turned into an
        /// empty list so the view still loads. Local projects are fetched, and environments return
        /// their cached children. Any other node throws, and the exception goes to the caller.
        /// </summary>
        private async Task<List<IWorkstationObject>> GetObjectsBasedOnParent(IWorkstationContainer parentObject, CancellationToken token)
        {
            if (parentObject is IRestContainer)
            {
                try
                {
                    IRestContainer container = (IRestContainer)parentObject;
                    return await _browsingRestObjectService.FetchContentOfRestContainer(container, token);
                }
                catch (Exception ex)
                {
                    _logger.ErrorFormat("Error while trying to get the browsing objects from parent {0}container.", ex, parentObject?.Name);
                    ShowErrorMessage(ex, _localizedConstantsService.LOAD_OBJECTS_FAILED);
                }
                return new List<IWorkstationObject>();
            }
            else
            {
                if (parentObject is LocalProject)
                {
                    return await _browsingRestObjectService.FetchContentOfLocalProject(parentObject as LocalProject, token);
                }
                else if (parentObject is IWorkstationEnvironment)
                {
                    return parentObject?.Children;
                }

                throw new ArgumentOutOfRangeException(paramName: parentObject.GetType().FullName, message: "The object isn't a container(folder,project,Environment).");
            }
        }

        #region Data Objects sort,arrange,search

        /// <summary>
        /// Builds an empty view with the comparer for the given sort and grouping and with
        /// GroupName grouping; it starts empty and is filled by the loaders.
        /// </summary>
        private ListCollectionView GetListWithSortAndArrangeDefinition(SortByOrder sortValue, ArrangeBy arrangeBy)
        {
            ListCollectionView with = new ListCollectionView(new List<WidgetCollectionDataItem<IWorkstationObject>>());

            var dataObjectsView = SortObjects(sortValue, arrangeBy, with);
            dataObjectsView.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            return dataObjectsView;
        }

        /// <summary>
        /// The filter runs CanBeDisplayedPredicate first and then matches the name against the
        /// keyword with the given options; each call replaces any earlier filter.
        /// </summary>
        private ListCollectionView FilterObjects(string keyWord, SearchOptions searchOptions, ListCollectionView dataObjects)
        {
            if (dataObjects != null)
            {
                dataObjects.Filter = p =>
                {
                    IWorkstationObject obj = (p as WidgetCollectionDataItem<IWorkstationObject>)?.DataItem;
                    if (!CanBeDisplayedPredicate(obj)) return false;
                    return (obj?.Name).Contains(keyWord, searchOptions);
                };
            }
            return dataObjects;
        }

        private Predicate<IWorkstationObject> _defaultCanBeDisplayedPredicate = (p) => true;

        /// <summary>
        /// Specifies whether or not an object can be displayed in the browsing view.
        /// Objects can be filtered out, by setting a custom predicate.
        /// </summary>
        /// <value>Custom filter predicate or <see cref="_defaultCanBeDisplayedPredicate">_defaultCanBeDisplayedPredicate</see></value>
        public Predicate<IWorkstationObject> CanBeDisplayedPredicate
        {
            private get { return _canBeDisplayedPredicate ?? _defaultCanBeDisplayedPredicate; }
            set { _canBeDisplayedPredicate = value; }
        }
        private Predicate<IWorkstationObject> _canBeDisplayedPredicate;

        /// <summary>
        /// Reassigns through the BrowsingDataObjects setter, so the filter is reapplied and the
        /// change is raised.
        /// </summary>
        private void SortObjects(SortByOrder sortValue, ArrangeBy arrangeBy)
        {
            BrowsingDataObjects = SortObjects(sortValue, arrangeBy, BrowsingDataObjects);
        }

        private ListCollectionView SortObjects(SortByOrder sortValue, ArrangeBy arrangeByValue, ListCollectionView dataObjects)
        {
            if (dataObjects != null)
            {
                //Based on: https://msdn.microsoft.com/en-us/library/ms752903(v=vs.110).aspx#deferRefresh
                using (dataObjects.DeferRefresh())
                {
                    //Both sort by and group by
                    bool isGroupByAscending = this.IsGroupSortOrderAscending(arrangeByValue);
                    dataObjects.CustomSort = _comparerService.GetBrowsingObjectsSortComparer<IWorkstationObject>(new KeyValuePair<SortByOrder, bool>(sortValue, isGroupByAscending));
                }
            }
            return dataObjects;
        }

        /// <summary>
        /// Date groupings sort descending so the newest year comes first; every other grouping
        /// sorts ascending.
        /// </summary>
        private bool IsGroupSortOrderAscending(ArrangeBy arrangeBy)
        {
            return !(arrangeBy == ArrangeBy.ByDateCreated || arrangeBy == ArrangeBy.ByDateLastOpened || arrangeBy == ArrangeBy.ByDateModified);
        }

        /// <summary>
        /// Recomputes GroupName for every source row, including rows hidden by the filter, with the
        /// view's refresh deferred until all rows are done.
        /// </summary>
        public ListCollectionView GroupObjects(ArrangeBy arrangeBy, ListCollectionView dataObjects)
        {
            LinqSelector keySelector = this.GetGroupBySelector(arrangeBy);
            if (keySelector == null)
                return dataObjects;

            if (dataObjects != null)
            {
                using (dataObjects.DeferRefresh())
                {
                    dataObjects.SourceCollection.Cast<WidgetCollectionDataItem<IWorkstationObject>>().ForEach(item => item.GroupName = keySelector(item.DataItem));
                }
            }

            return dataObjects;
        }

        /// <summary>
        /// Object types listed in the map get an empty key, which places them in an unnamed group
        /// under ByKind; other types use their own localization key.
        /// </summary>
        private string GetGroupByClientObjectTypeLocalizationKey(IWorkstationObject workstationObject)
        {
            if (workstationObject == null)
                return string.Empty;

            if (_groupByClientObjectTypeLocalizationKeys.ContainsKey(workstationObject.WorkstationObjectType))
            {
                return _groupByClientObjectTypeLocalizationKeys[workstationObject.WorkstationObjectType];
            }

            return workstationObject.WorkstationObjectType.GetLocalizationKey();
        }

        private delegate string LinqSelector(IWorkstationObject obj);

        private readonly Dictionary<ClientObjectType, string> _groupByClientObjectTypeLocalizationKeys = new Dictionary<ClientObjectType, string> {
            { ClientObjectType.LibraryShortcut, string.Empty }, { ClientObjectType.LocalEnvironment, string.Empty }, { ClientObjectType.RestEnvironment, string.Empty } };

        /// <summary>
        /// Returns the function that gives a row its group name. For example, ByName maps "report"
        /// to "R" and expects a non-empty name, since Substring(0, 1) throws on an empty one. The
        /// date groupings give a four-digit year. ByKind uses the localized type name, else the
        /// subtype's description, and an empty key gives an empty group. Unlisted values give an
        /// empty group.
        /// </summary>
        private LinqSelector GetGroupBySelector(ArrangeBy arrangeBy)
        {
            switch (arrangeBy)
            {
                case ArrangeBy.ByEnvironment:
                    return dataObject => dataObject.Project?.Environment?.Name;

                case ArrangeBy.ByProject:
                    return dataObject => dataObject.Project?.Name;

                case ArrangeBy.ByDateCreated:
                    return dataObject => $"{dataObject.DateCreated:yyyy}";

                case ArrangeBy.ByDateModified:
                    return dataObject => $"{dataObject.DateModified:yyyy}";

                case ArrangeBy.ByKind:
                    return dataObject =>
                    {
                        var groupByKey = GetGroupByClientObjectTypeLocalizationKey(dataObject);
                        if (string.IsNullOrEmpty(groupByKey))
                            return groupByKey;

                        string kind = _localizedConstantsService.LocalizedConstantResources[groupByKey];
                        if (!string.IsNullOrEmpty(kind))
                            return kind;

                        kind = dataObject.Subtype.GetDescription();
                        return kind;
                    };

                case ArrangeBy.ByName:
                    return dataObject => dataObject.Name.Substring(0, 1).ToUpper();

                case ArrangeBy.ByOwner:
                    return dataObject => dataObject.Owner?.Name;

                case ArrangeBy.ByEnvironmentType:
                    return dataObject => dataObject is RestEnvironment ? _localizedConstantsService.REST_ENVIRONMENT_GROUP_NAME : _localizedConstantsService.CLOUD_ENVIRONMENT_GROUP_NAME;

                default:
                    return dataObject => string.Empty;
            }
        }

        #endregion Data Objects sort,arrange,search

        #region Dispose

        /// <summary>
        /// Standard dispose pattern; the disposing flag is not used.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the collection views and disposes the cancellation helper that supplies navigation
        /// tokens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            _browsingDataObjects = null;
            _browsingEnvironmentObjects = null;
            _environmentsView = null;

            _cancellationTokenHelper.Dispose();
        }

        #endregion Dispose

        #endregion environment management

        #region drag&drop

        /// <summary>
        /// Drag-and-drop is handled by the dossier drag service; this class only passes the drop
        /// info and, for dragging, the current selection.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            _dossierDragService.PerformDragOver(dropInfo);
        }

        public void Drop(IDropInfo dropInfo)
        {
            _dossierDragService.PerformDrop(dropInfo, this.WindowId);
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            _dossierDragService.GenerateDragData(SelectedObjects, dragInfo);
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return _dossierDragService.CanDrag(SelectedObjects, dragInfo);
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void DragCancelled()
        {
        }

        #endregion drag&drop

        #region cloud

        private string _signedUserName;

        /// <summary>
        /// Raises a change on every assignment, even for the same value.
        /// </summary>
        public string SignedUserName
        {
            get
            {
                return _signedUserName;
            }
            set
            {
                _signedUserName = value;
                RaisePropertyChanged(() => SignedUserName);
            }
        }

        /// <summary>
        /// Handles the untokened sign-in and sign-out broadcasts: on sign-in the name is read from
        /// the cloud service, on sign-out it is cleared.
        /// </summary>
        private void UpdateSignInStatus(GenericMessage<CloudEnvironmentAction> msg)
        {
            try
            {
                switch (msg.Content)
                {
                    case CloudEnvironmentAction.SignIn:
                        SignedUserName = _cloudEnvironmentService.LogonUserName;
                        break;

                    case CloudEnvironmentAction.SignOut:
                        SignedUserName = null;
                        break;

                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Error while updating the sign in status\n", exception);
            }
        }

        /// <summary>
        /// Runs a sign-in or sign-out requested for this window; other actions are ignored, and
        /// failures are logged and shown.
        /// </summary>
        private async Task DoSignCloudOperation(CloudEnvironmentAction signAction)
        {
            try
            {
                switch (signAction)
                {
                    case CloudEnvironmentAction.SignIn:
                        DoSignIn();
                        break;

                    case CloudEnvironmentAction.SignOut:
                        await DoSignOut();
                        break;

                    default:
                        return;
                }
            }
            catch (Exception exception)
            {
                _logger.Error($"Error while {signAction} from cloud\n", exception);
                ShowErrorMessage(exception);
            }
        }

        private RelayCommand _signInCommand = null;

        public RelayCommand SignInCommand
        {
            get
            {
                return _signInCommand ?? (_signInCommand = new RelayCommand(() => DoSignIn()));
            }
        }
        private RelayCommand _signOutCommand = null;

        public RelayCommand SignOutCommand
        {
            get
            {
                return _signOutCommand ?? (_signOutCommand = new RelayCommand(async () => await DoSignOut()));
            }
        }

        /// <summary>
        /// Only show sign in dialog when user sign in manually.
        /// </summary>
        private void DoSignIn()
        {
            Action cancelCallBack = () => { };

            var createSignInCloudDlgMsg = new CreateSignInCloudDialogMessage(WindowId, cancelCallBack, null);
            MessengerInstance.Send(createSignInCloudDlgMsg);
        }

        /// <summary>
        /// On success the name is cleared here and a SignOut message is broadcast without a token,
        /// so every instance updates its name through UpdateSignInStatus.
        /// </summary>
        private async Task DoSignOut()
        {
            bool signoutSucceeded = await _cloudEnvironmentService.SignOut();
            if (signoutSucceeded)
            {
                SignedUserName = null;
                MessengerInstance.Send(new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignOut));
            }
        }
        #endregion cloud
        #region showing part home page

        private ICoverPageManager _coverPageManageService;

        /// <summary>
        /// Exposes the cover page manager that UpdateLocalFiles uses to refresh local cover pages.
        /// </summary>
        public ICoverPageManager CoverPageManageService
        {
            get
            {
                return _coverPageManageService;
            }
        }

        #endregion showing part home page

        #region user management

        /// <summary>
        /// These child view models are assigned from outside; SetInitialStatus initializes those
        /// that are set.
        /// </summary>
        public IApplicationMenuItemViewModel ContextMenuViewModel { get; set; }
        public UserManagementCtrlViewModel UserManagementCtrlViewModel { get; set; }

        #endregion user management

        #region Topology

        public TopologyViewModel TopologyVM { get; set; }

        #endregion Topology

        #region Certificates

        public CertificatesViewModel CertificatesVM { get; set; }

        #endregion Certificates

        #region License

        public LicenseViewModel LicenseVM { get; set; }

        #endregion License

        /// <summary>
        /// When this view model is unregistered for a window, its child view models are
        /// unregistered and released.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            TopologyVM?.Unregister<TopologyViewModel>();

            CertificatesVM?.Unregister<CertificatesViewModel>();

            UserManagementCtrlViewModel?.Unregister<UserManagementCtrlViewModel>();

            LicenseVM?.Unregister<LicenseViewModel>();

            TopologyVM = null;
            CertificatesVM = null;
            UserManagementCtrlViewModel = null;
            LicenseVM = null;
        }

        /// <summary>
        /// Logs the exception raised during a drop and returns true.
        /// </summary>
        public bool TryCatchOccurredException(Exception exception)
        {
            _logger.Error("The drop operation generated an error", exception);
            return true;
        }
    }
}
