/*
 * Drives a topology widget that shows either the machines or the services of the selected REST
 * environment. It fetches a shared service-metadata task once per refresh, hands that task to one
 * or both child view models, and caches the result for the environment that is still selected. An
 * environment switch clears the cache and reloads both children. A mode change or a return to the
 * Topology folder reloads only the active child. Start and stop requests arrive as window-scoped
 * messenger messages and go through confirmation, SSH-token retrieval, an interim status, the
 * Consul call, and a retry loop on credential errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using GalaSoft.MvvmLight.Messaging;

using Workstation.Model.Common;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Consul;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.View.Services;
using Common.Logging;

namespace Workstation.ViewModel.Widgets
{
    public class TopologyViewModel : WorkstationViewModelBase
    {
        private readonly IConsulActionsService _consulActionsService;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IConsulSSHManageService _sshManageService;
        private readonly IEnvironmentService _environmentService;
        /// <summary>
        /// Metadata kept from the last completed refresh of the still-selected environment. Null
        /// means the next refresh fetches it again. It is reset whenever the selected environment
        /// changes.
        /// </summary>
        private ServicesMetadataDTO _cachedServiceMetadata;
        /// <summary>
        /// Identifier handed to ShowBusy together with the IsLoading setter, so this instance's
        /// busy state is tracked under its own key.
        /// </summary>
        private readonly string _uniqueId = Guid.NewGuid().ToString();
        /// <summary>
        /// These two texts and the error code are compared exactly against a failed control call in
        /// ControlSelectedService. Only a match leads to a retry with freshly entered credentials.
        /// </summary>
        private const string INVALID_USER_PASSWORD_ERROR = "Cannot start/stop due to incorrect username / password";
        private const string BAD_REQUEST_ERROR = "Bad request: either service's name, id, action, address, login, or password is invalid.";
        private const string INVALID_USER_PASSWORD_ERROR_CODE = "ERR003";
        private TopologyMode _selectedTopologyMode;
        private bool _isLoading;
        private string _loadingError = string.Empty;

        public TopologyViewModel(GalaSoft.MvvmLight.Messaging.IMessenger messenger, IConsulActionsService consulActionsService,
            ILocalizedConstantsService localizedConstantsService, IConsulSSHManageService consulSSHManageService, IEnvironmentService environmentService)
        {
            MessengerInstance = messenger;
            
            EnvironmentSelectorVM = new EnvironmentSelectorViewModel<RestEnvironment>(MessengerInstance);
            // Weak subscription limited to SelectedItem. Every selection change goes to
            // HandleSelectedEnvironmentChanged, which clears the cache and refreshes both
            // children.
            PropertyChangedEventManager.AddHandler(EnvironmentSelectorVM, HandleSelectedEnvironmentChanged, nameof(EnvironmentSelectorVM.SelectedItem));

            _consulActionsService = consulActionsService;
            _localizedConstantsService = localizedConstantsService;
            _sshManageService = consulSSHManageService;
            _environmentService = environmentService;
            // Both children share the same actions service and messenger as this view model.
            TopologyServicesVM = new TopologyServicesViewModel(consulActionsService, messenger);
            TopologyMachinesViewModel = new TopologyMachinesViewModel(consulActionsService, messenger);
        }

        /// <summary>
        /// Registers for main-window status messages under the current WindowId. Environments are
        /// listed when Connected or in MaintenanceMode. A Connected one is selectable only with a
        /// supported API version and monitor permission.
        /// </summary>
        public void Initialize(IReadOnlyList<IWorkstationEnvironment> availableEnvironments)
        {
            MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, WindowId, HandleUIChangedMsg);
            EnvironmentSelectorVM.IsDisplayedPredicate = e => e.Status == ConnectionStatus.Connected || e.Status == ConnectionStatus.MaintenanceMode;
            EnvironmentSelectorVM.IsSelectablePredicate = IsEnvironmentSelectable;
            EnvironmentSelectorVM.NamePostfixDelegate = GetEnvironmentNamePostfix;
            EnvironmentSelectorVM.Initialize(availableEnvironments);

            // ContextMenuViewModel must be assigned before Initialize for the children to receive
            // it. The 'as' cast gives them null if it is not an IWorkstationMenuItemViewModel.
            TopologyMachinesViewModel.ContextMenuViewModel = ContextMenuViewModel as IWorkstationMenuItemViewModel;
            TopologyServicesVM.ContextMenuViewModel = ContextMenuViewModel as IWorkstationMenuItemViewModel;
        }

        /// <summary>
        /// Never null: an empty DTO stands in when nothing is cached, so Task.FromResult always
        /// carries a value.
        /// </summary>
        private ServicesMetadataDTO _CachedServiceMetadata => _cachedServiceMetadata ?? new ServicesMetadataDTO();

        public async Task Refresh(bool isRefreshAll = false)
        {
            // Cleared first so an error from an earlier attempt does not stay visible after this
            // one.
            LoadingError = string.Empty;
            RestEnvironment selectedEnvironment = EnvironmentSelectorVM.SelectedItem?.DataItem;
            // No selection, for example before any environment is connected, means there is
            // nothing to load.
            if (selectedEnvironment == null)
                return;

            try
            {
                // ShowBusy receives a callback that drives IsLoading for the span of this using
                // block.
                using (new ShowBusy(_uniqueId, show => IsLoading = show))
                {
                    ConsulProject project = selectedEnvironment.ConsulProject;
                    // A single task is shared by both children, so metadata is requested at most
                    // once per refresh. Cached metadata is reused as is. With no Consul project,
                    // an empty DTO is used.
                    Task<ServicesMetadataDTO> metadataTask = Task.FromResult(_CachedServiceMetadata);
                    if (_cachedServiceMetadata == null && project != null)
                    {
                        metadataTask = _consulActionsService.GetTopologyServicesMetadata(project.EnvironmentDTO, project.ProjectDTO);
                    }

                    // A full refresh updates machines and services concurrently. Otherwise only
                    // the active mode reloads. Reserved matches no case, so it reloads nothing,
                    // but the metadata is still awaited.
                    if (isRefreshAll)
                    {
                        await Task.WhenAll(TopologyMachinesViewModel.UpdateSelectedEnvironment(selectedEnvironment, metadataTask),
                            TopologyServicesVM.ReloadData(selectedEnvironment, metadataTask));
                    }
                    else
                    {
                        switch (SelectedTopologyMode)
                        {
                            case TopologyMode.Machines:
                                await TopologyMachinesViewModel.UpdateSelectedEnvironment(selectedEnvironment, metadataTask);
                                break;
                            case TopologyMode.Services:
                                await TopologyServicesVM.ReloadData(selectedEnvironment, metadataTask);
                                break;
                        }
                    }

                    // The result is cached only if the same environment is still selected after
                    // the awaits. Example: a refresh for A starts, the user picks B (cache
                    // cleared), A's fetch finishes, the comparison fails, and B keeps a null
                    // cache.
                    ServicesMetadataDTO metadata = await metadataTask;
                    if (EnvironmentSelectorVM?.SelectedItem?.DataItem == selectedEnvironment)
                        _cachedServiceMetadata = metadata;
                }
            }
            catch (Exception e)
            {
                // Any failure, whether from a child or from the metadata fetch, is logged and
                // surfaced through LoadingError rather than thrown, because callers start Refresh
                // without awaiting it.
                _logger.Error("There was an error when getting topology information.", e);
                LoadingError = e.GenerateErrorString(_localizedConstantsService.InnerExceptionInfo);
            }
        }

        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            // The window id is pushed to the selector and the machines child so their own
            // messaging uses the same scope.
            EnvironmentSelectorVM.WindowId = WindowId;
            TopologyMachinesViewModel.WindowId = WindowId;
            // Scoped to WindowId, so only start/stop requests raised from this window reach
            // HandleServiceOperation.
            MessengerInstance.Register<TopologyServiceOperationMessage>(this, WindowId, HandleServiceOperation);
        }

        private void HandleServiceOperation(TopologyServiceOperationMessage msg)
        {
            var topologyService = msg.TopologyService;
            // The node hosting the service is needed for its name, address and SSH token. Without
            // one, the failure text matching the requested operation is shown.
            var topologyNode = topologyService.ParentDataObject as ConsulTopologyNode;
            if (topologyNode == null)
            {
                var message = string.Format(msg.Operation == TopologyServiceOperation.Start ? _localizedConstantsService.StartConsulServiceFailed : 
                    _localizedConstantsService.StopConsulServiceFailed, topologyService.Name);
                _logger.Error($"Can't locate topology node for the {topologyService.Name} service to perform {msg.Operation.ToString()} operation");
                MessageBoxHelpers.PopupErrorMessage(message, WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                return;

            }

            // Services on nodes that cannot be controlled (the text refers to SSH) are rejected
            // before any prompt.
            if (!topologyNode.TopologyNodeDTO.CanBeControlled)
            {
                MessageBoxHelpers.PopupErrorMessage(_localizedConstantsService.ServiceCantBeControlledNoSSH, WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
                return;
            }

            switch (msg.Operation)
            {
                case TopologyServiceOperation.Start:
                    // Fire-and-forget so the message handler returns at once. ExecuteStart and
                    // ExecuteStop raise their own dialogs.
                    ExecuteStart(topologyService, topologyNode).RunAsyncNoAwait();
                    break;
                case TopologyServiceOperation.Stop:
                    ExecuteStop(topologyService, topologyNode).RunAsyncNoAwait();
                    break;
                // Operations other than Start and Stop are ignored.
                default:
                    return;
            }
        }

        /// <summary>
        /// Does nothing unless the service reports it can be started. The dialog texts are
        /// formatted with the display name, node name and address. The info box appears only when
        /// ExecuteService reports success.
        /// </summary>
        private async Task ExecuteStart(ConsulTopologyService topologyService, ConsulTopologyNode topologyNode)
        {
            if (topologyService.CanBeStarted)
            {
                ControlServiceDelegate startService = _consulActionsService.StartTopologyService;
                string errorMsg = String.Format(_localizedConstantsService.StartConsulServiceFailed, topologyService.DisplayName);
                string confirmDialogTitle = String.Format(_localizedConstantsService.ConfirmStartConsulServiceTitle, topologyService.DisplayName);
                string confirmDialogDetail = String.Format(_localizedConstantsService.ConfirmStartConsulServiceDetail,
                    topologyService.DisplayName, topologyNode.Name, topologyNode.Address);
                var isSuccess = await ExecuteService(topologyService, startService, topologyNode, errorMsg, confirmDialogTitle, confirmDialogDetail);
                if (isSuccess)
                {
                    MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.StartCommandInfoMessage, WindowId, MessengerInstance);
                }
            }
        }

        /// <summary>
        /// Intelligence services first get a Proceed/Cancel prompt. The TaskCompletionSource turns
        /// the message-box callback into something awaitable.
        /// </summary>
        private async Task ExecuteStop(ConsulTopologyService topologyService, ConsulTopologyNode topologyNode)
        {
            if (topologyService.CanBeStopped)
            {
                ControlServiceDelegate stopService = _consulActionsService.StopTopologyService;
                if (topologyService.IsIntelligenceService)
                {
                    var confirmBoxWaiter = new TaskCompletionSource<WorkstationMessageBoxResult>();
                    Action<WorkstationMessageBoxResult> callBack = r => { confirmBoxWaiter.TrySetResult(r); };
                    var promptMsg = new CreateMessageBoxMessage(callBack, WindowId, _localizedConstantsService.TopologyStopIServerPromptText,
                        _localizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.ProceedCancel, MessageBoxImage.None,
                        WorkstationMessageBoxResult.Cancel, WorkstationMessageBoxResult.Proceed);
                    MessengerInstance.Send(promptMsg);

                    var confirm = await confirmBoxWaiter.Task;
                    // Only an explicit Cancel aborts. Any other result continues to the normal
                    // stop flow.
                    if (confirm == WorkstationMessageBoxResult.Cancel)
                        return;

                }
                string errorMsg = String.Format(_localizedConstantsService.StopConsulServiceFailed, topologyService.DisplayName);
                string confirmDialogTitle = String.Format(_localizedConstantsService.ConfirmStopConsulServiceTitle, topologyService.DisplayName);
                string confirmDialogDetail = String.Format(_localizedConstantsService.ConfirmStopConsulServiceDetail,
                    topologyService.DisplayName, topologyNode.Name, topologyNode.Address);
                var isSuccess = await ExecuteService(topologyService, stopService, topologyNode, errorMsg, confirmDialogTitle, confirmDialogDetail);
                if (isSuccess)
                {
                    // A successful stop of an intelligence service on a connected environment
                    // leads to the logged-out prompt instead of the generic stop info.
                    if (IsIServerStopped(topologyService))
                    {
                        PromptUserLoginToConsul(topologyService);
                    }
                    else
                    {
                        MessageBoxHelpers.PopupInfoMessage(_localizedConstantsService.StopCommandInfoMessage, WindowId, MessengerInstance);
                    }
                }
            }
        }


        /// <summary>
        /// The callback disconnects the environment whatever the user chooses. Only
        /// EnterMaintenanceMode then asks for the Consul login dialog for that same environment.
        /// </summary>
        private void PromptUserLoginToConsul(ConsulTopologyService topologyService)
        {
            RestEnvironment restEnvironment = topologyService.ConsulProject.Environment;
            var detailInfo = String.Format(_localizedConstantsService.SwitchToMaintenanceModePromptDetail, topologyService.DisplayName);
            Action<WorkstationMessageBoxResult> callBack = async r =>
            {
                await _environmentService.DisconnectFromEnvironment(restEnvironment);
                if (r == WorkstationMessageBoxResult.EnterMaintenanceMode)
                {
                    MessengerInstance.Send(new CreateConsulLoginDialogMessage(WindowId, restEnvironment));
                }
            };
            var associateMsg = new CreateMessageBoxMessage(callBack, WindowId, _localizedConstantsService.EnvironmentLoggedOutText,
                _localizedConstantsService.INFO_CAPTION, WorkstationMessageBoxButton.SwitchMaintenanceMode, 
                MessageBoxImage.Asterisk, WorkstationMessageBoxResult.KeepLoggedOut, WorkstationMessageBoxResult.EnterMaintenanceMode)
            {
                AdditionalInformation = detailInfo,
                IsAdditionInformationExpanded = true
            };
            MessengerInstance.Send(associateMsg);
        }

        /// <summary>
        /// Does not read the service status. It is true only for an intelligence service of a
        /// Connected environment, and it is checked only after a stop succeeded.
        /// </summary>
        private bool IsIServerStopped(ConsulTopologyService topologyService)
        {
            return topologyService.ConsulProject.Environment.Status == ConnectionStatus.Connected && topologyService.IsIntelligenceService;
        }

        /// <summary>
        /// A confirmation dialog appears only when an SSH token is already cached for the node and
        /// the service is not an intelligence service. Otherwise control runs directly with
        /// cacheTokenOnlySuccess set, so a token obtained during that call is dropped if the action
        /// fails.
        /// </summary>
        private async Task<bool> ExecuteService(ConsulTopologyService topologyService, ControlServiceDelegate controlService, 
            ConsulTopologyNode topologyNode, string errorMsg, string confirmDialogTitle, string confirmDialogDetail)
        {
            if (_sshManageService.IsSSHTokenCached(topologyNode) && !topologyService.IsIntelligenceService)
            {
                var confirmBoxWaiter = new TaskCompletionSource<bool>();
                // Agreeing awaits the control call and completes the waiter with its result.
                // Cancelling completes it with false, so the await below resolves on either
                // button.
                Action agreeAction = async () => confirmBoxWaiter.TrySetResult(await ControlSelectedService(controlService, topologyService, topologyNode, errorMsg));
                Action cancelAction = () => confirmBoxWaiter.TrySetResult(false);
                MessageBoxHelpers.PopupConfirmation(confirmDialogTitle, WindowId, agreeAction, confirmDialogDetail, MessengerInstance, cancelAction);
                return await confirmBoxWaiter.Task;
            }
            else
            {
                return await ControlSelectedService(controlService, topologyService, topologyNode, errorMsg, true);
            }
        }

        /// <summary>
        /// Gets a token, prefilling previousLoginName on retries. A null token ends with false.
        /// Otherwise the status is saved, switched to Starting or Stopping, and the delegate is
        /// invoked. Completion without an exception counts as success, and the response is not
        /// inspected.
        /// </summary>
        private async Task<bool> ControlSelectedService(ControlServiceDelegate controlServiceDelegate, ConsulTopologyService service,
            ConsulTopologyNode topologyNode, string errorMsg, bool cacheTokenOnlySuccess = false, string previousLoginName = null)
        {
            ConsulProject consulProject = topologyNode.ConsulProject;
            ConsulSSHDTO sshToken = await _sshManageService.GetSSHToken(topologyNode, previousLoginName);
            if (sshToken == null)
                return false;

            TopologyObjectStatus originalStatus = service.Status;
            try
            {
                StartRefreshService(service);
                await controlServiceDelegate.Invoke(consulProject.EnvironmentDTO, consulProject.ProjectDTO, service, sshToken);
                return true;
            }
            catch (Exception e)
            {
                // Restores the status shown before StartRefreshService changed it, because the
                // action did not take effect.
                service.Status = originalStatus;
                // A token obtained in this call is kept only if the action succeeds.
                if(cacheTokenOnlySuccess)
                    _sshManageService.RemoveSSHToken(topologyNode);
                var errorBoxWaiter = new TaskCompletionSource<bool>();
                // Credential retry: the token is removed, and this method is called again with the
                // failed login name so the user can re-enter credentials. The nested result
                // becomes this call's result, so the loop repeats until success, cancellation or a
                // non-credential error.
                Action<WorkstationMessageBoxResult> userClickYesAction = async r =>
                {
                    _sshManageService.RemoveSSHToken(topologyNode);
                    errorBoxWaiter.TrySetResult(await ControlSelectedService(controlServiceDelegate,
                        service, topologyNode, errorMsg, cacheTokenOnlySuccess, sshToken.LoginName));
                };

                Action<WorkstationMessageBoxResult> okErrorAction = r => errorBoxWaiter.TrySetResult(false);
                // A credential failure is recognised by an exact message match or by the REST code
                // constant. Any other error simply resolves to false when its box is dismissed.
                Action<WorkstationMessageBoxResult> userClickOkAction = e.Message == INVALID_USER_PASSWORD_ERROR ||
                                                                              e.Message == BAD_REQUEST_ERROR ||
                                                                              (e as WorkstationWebException)?.RestCode == INVALID_USER_PASSWORD_ERROR_CODE
                    ? userClickYesAction
                    : okErrorAction;

                MessageBoxHelpers.PopupErrorMessage(userClickOkAction, e, errorMsg, WindowId, MessengerInstance);
                return await errorBoxWaiter.Task;
            }
        }

        /// <summary>
        /// Moves the status to Starting if the current status allows starting, else to Stopping if
        /// it allows stopping, and otherwise leaves it unchanged.
        /// </summary>
        private void StartRefreshService(ConsulTopologyService service)
        {
            if (service.Status.CanBeStarted())
            {
                service.Status = TopologyObjectStatus.Starting;
            }
            else if (service.Status.CanBeStopped())
            {
                service.Status = TopologyObjectStatus.Stopping;
            }
        }

        /// <summary>
        /// Null is never selectable. MaintenanceMode is selectable without further checks.
        /// Connected needs both the version and permission checks. Every other status is rejected.
        /// </summary>
        private bool IsEnvironmentSelectable(RestEnvironment env)
        {
            if (env == null)
                return false;

            if (env.Status == ConnectionStatus.Connected)
                return IsVersionSupported(env) && IsTopologyAccessible(env);
            else
                return env.Status == ConnectionStatus.MaintenanceMode;
        }

        /// <summary>
        /// For a connected environment that fails a check, returns the reason shown after its name.
        /// The version check comes first, so an environment failing both shows NotAvailableText.
        /// Otherwise it returns null.
        /// </summary>
        private string GetEnvironmentNamePostfix(RestEnvironment env)
        {
            if (env?.Status == ConnectionStatus.Connected)
            {
                if (!IsVersionSupported(env))
                    return _localizedConstantsService.NotAvailableText;

                if (!IsTopologyAccessible(env))
                    return _localizedConstantsService.NoAccessText;
            }

            return null;
        }

        private bool IsVersionSupported(RestEnvironment env)
        {
            return env.ApiStatus.IsTopologyVersionSupported();
        }

        private bool IsTopologyAccessible(RestEnvironment env)
        {
            // Needs a configuration project granting MonitorEnvironment. The '== true' turns a
            // missing project into false.
            return env != null && env.ConfigurationProject?.CanPerformAction(PermissibleActions.MonitorEnvironment) == true;
        }

        private void HandleSelectedEnvironmentChanged(object sender, PropertyChangedEventArgs e)
        {
            // Cleared before refreshing so the newly selected environment fetches its own
            // metadata.
            _cachedServiceMetadata = null;
            Refresh(true).RunAsyncNoAwait();
        }

        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Messages this instance sent itself are ignored.
            if (msg == null || msg.Sender == this) return;

            try
            {
                if (msg.ChangedUIElement == ChangedStatusElement.SmartFolder)
                {
                    // The cast throws if NewValue is not a SmartFolder. The catch below reports
                    // that to the user.
                    SmartFolder newFolder = (SmartFolder)msg.NewValue;
                    var prevSelectedEnv = EnvironmentSelectorVM.SelectedItem;
                    // The selector is active only while the Topology folder is shown.
                    EnvironmentSelectorVM.IsActive = newFolder == SmartFolder.Topology;
                    if (newFolder == SmartFolder.Topology)
                    {
                        if (msg.Parameters.HasParameter<TopologyMode>())
                        {
                            // Assigned to the field, not the property, so the setter's own refresh
                            // does not run. Only the single refresh below follows.
                            _selectedTopologyMode = msg.Parameters.GetParameter<TopologyMode>();
                            RaisePropertyChanged(nameof(SelectedTopologyMode));
                        }

                        // If the selection changed meanwhile, the SelectedItem handler already
                        // starts a full refresh, so this one is skipped.
                        if (prevSelectedEnv == EnvironmentSelectorVM.SelectedItem)
                        {
                            Refresh().RunAsyncNoAwait();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Error while updating the interface:{msg.ChangedUIElement} to :{msg.NewValue} from: {msg.OldValue}\n", e);
                MessageBoxHelpers.PopupErrorMessage(e.Message, WindowId, MessengerInstance, localizedConstantsService: _localizedConstantsService);
            }
        }

        /// <summary>
        /// Children are cleaned up before the base unregistration. Their properties are null
        /// afterwards.
        /// </summary>
        protected override void OnViewModelUnregistered(string windowId)
        {
            EnvironmentSelectorVM.Cleanup();
            TopologyServicesVM.Cleanup();
            TopologyMachinesViewModel.Cleanup();
            base.OnViewModelUnregistered(windowId);

            EnvironmentSelectorVM = null;
            TopologyServicesVM = null;
            TopologyMachinesViewModel = null;
        }

        /// <summary>
        /// Fixed order for the mode selector. Refresh has no branch for Reserved, so selecting it
        /// loads nothing.
        /// </summary>
        public IEnumerable<TopologyMode> TopologyModeItems
        {
            get
            {
                yield return TopologyMode.Machines;
                yield return TopologyMode.Reserved;
                yield return TopologyMode.Services;
            }
        }

        /// <summary>
        /// Only an actual change raises the notification and starts a refresh of the newly active
        /// mode.
        /// </summary>
        public TopologyMode SelectedTopologyMode
        {
            get { return _selectedTopologyMode; }
            set
            {
                if (_selectedTopologyMode != value)
                {
                    _selectedTopologyMode = value;
                    RaisePropertyChanged(nameof(SelectedTopologyMode));
                    Refresh().RunAsyncNoAwait();
                }
            }
        }

        public EnvironmentSelectorViewModel<RestEnvironment> EnvironmentSelectorVM { get; private set; }

        public TopologyMachinesViewModel TopologyMachinesViewModel { get; private set; }

        public TopologyServicesViewModel TopologyServicesVM { get; set; }

        /// <summary>
        /// Read once in Initialize and passed to the children, so assigning it later does not reach
        /// them.
        /// </summary>
        public IMenuItemViewModel ContextMenuViewModel { get; set; }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Empty while there is no error. Refresh resets it at the start of each attempt and fills
        /// it in its catch block.
        /// </summary>
        public string LoadingError
        {
            get { return _loadingError; }
            set
            {
                _loadingError = value;
                RaisePropertyChanged(nameof(LoadingError));
            }
        }
        /// <summary>
        /// Matches the Start/StopTopologyService method groups. The cancellation token defaults,
        /// and ControlSelectedService never passes one.
        /// </summary>
        private delegate Task<RestStatusResponse> ControlServiceDelegate(EnvironmentDTO env, ConsulProjectDTO project, ConsulTopologyService consulTopologyService,
            ConsulSSHDTO sshToken, CancellationToken cancellationToken = default(CancellationToken));
    }
}
