/*
 * Drives the dialog that creates an application on a chosen REST environment. Initialize wires up
 * the embedded environment selector. Its SelectedItem changes flow through
 * HandleSelectedEnvironmentChanged into SelectedEnvironment, which reloads the project list and
 * revalidates in the background. The create command is enabled only while validation reports no
 * errors. When run, it starts a timed progress display, asks the server to create the application,
 * polls until the server returns it, and registers it with the environment service. CreationStatus
 * is shared between the creation flow and the progress loop, and the loop stops once the status
 * becomes Finish or Error.
 */
using FluentValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Configuration;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils.Secure;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Widgets;
using TaskExtensions = Workstation.ViewModel.Extensions.TaskExtensions;

namespace Workstation.ViewModel.Dialogs
{
    public class CreateApplicationDialogViewModel : ValidateWorkstationViewModelBase<CreateApplicationDialogViewModel>
    {

        private readonly IAPIDataServiceActions _apiDataServiceActions;
        private readonly IAPIDataServiceLookups _apiDataServiceLookups;
        private readonly IEnvironmentService _environmentService;
        private readonly ILocalizedConstantsService _constantsService;
        /// <summary>
        /// With RETRY_DELAY_MM between attempts, RetryGetApplication waits at most 30 × 10000 ms =
        /// 300 seconds before giving up.
        /// </summary>
        private const int MAX_RETRIES = 30;
        /// <summary>
        /// Milliseconds passed to Task.Delay; it paces both the lookup retries and each progress
        /// stage in UpdateCreationStatus.
        /// </summary>
        private const int RETRY_DELAY_MM = 10000;
        public CreateApplicationDialogViewModel(IAPIDataServiceActions apiDataServiceActions,
                                                IAPIDataServiceLookups apiDataServiceLookups,
                                                IEnvironmentService environmentService,
                                                IMessenger messenger,
                                                ILocalizedConstantsService constantsService,
                                                AbstractValidator<CreateApplicationDialogViewModel> validator)
        {
            _apiDataServiceActions = apiDataServiceActions;
            _apiDataServiceLookups = apiDataServiceLookups;
            _environmentService = environmentService;
            MessengerInstance = messenger;
            _constantsService = constantsService;
            _validator = validator;
            // The selector shares this dialog's messenger; its window id is filled in later by
            // OnWindowIdSet.
            EnvironmentSelectorVM = new EnvironmentSelectorViewModel<RestEnvironment>(MessengerInstance);
        }

        /// <summary>
        /// Must be awaited after construction: until it runs, selector changes do not reach
        /// SelectedEnvironment and the selector has no items.
        /// </summary>
        public async Task Initialize()
        {
            // Registered through PropertyChangedEventManager and filtered to SelectedItem, so only
            // a change of selection calls the handler.
            PropertyChangedEventManager.AddHandler(
                EnvironmentSelectorVM,
                HandleSelectedEnvironmentChanged,
                nameof(EnvironmentSelectorVM.SelectedItem));

            // Only connected environments that allow creating applications are offered; the
            // predicate is set before the selector receives its items.
            EnvironmentSelectorVM.IsDisplayedPredicate = (RestEnvironment e) => e.Status == ConnectionStatus.Connected && e.CanPerformAction(PermissibleActions.CreateApplication);
            var orderedEnvironments = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
            EnvironmentSelectorVM.Initialize(orderedEnvironments.Values);
            EnvironmentSelectorVM.IsActive = true;
        }

        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            EnvironmentSelectorVM.WindowId = WindowId;
        }
        private void HandleSelectedEnvironmentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The null-conditional steps turn a missing selector or a cleared selection into a
            // null environment, which empties the project list.
            SelectedEnvironment = EnvironmentSelectorVM?.SelectedItem?.DataItem;
        }
        protected override void OnViewModelUnregistered(string windowId)
        {
            // The selector is cleaned up before the base unregisters the window.
            EnvironmentSelectorVM.Cleanup();
            base.OnViewModelUnregistered(windowId);
        }

        #region EnvironmentSelector

        public EnvironmentSelectorViewModel<RestEnvironment> EnvironmentSelectorVM { get; private set; }
        private RestEnvironment _selectedEnvironment;
        public RestEnvironment SelectedEnvironment
        {
            get { return _selectedEnvironment; }
            set
            {
                if (_selectedEnvironment == value) return;
                _selectedEnvironment = value;
                RaisePropertyChanged(nameof(SelectedEnvironment));
                // Fire-and-forget: the setter returns at once, and any failure is caught and
                // logged inside UpdateProjectListAndValidate.
                TaskExtensions.RunAsyncNoAwait(UpdateProjectListAndValidate(_selectedEnvironment), null);
            }
        }

        /// <summary>
        /// Loads the project names for the chosen environment so validation can check against them.
        /// It then revalidates and refreshes the create command's enabled state.
        /// </summary>
        private async Task UpdateProjectListAndValidate(RestEnvironment restEnv)
        {
            try
            {
                if (restEnv == null) { ProjectList.Clear(); }
                else
                {
                    EnvironmentDTO envDTO = restEnv.EnvironmentDTO;
                    ServerInfoDTO serverInfoDTO = await _apiDataServiceLookups.GetIServerDetails(envDTO);
                    ProjectList = serverInfoDTO.Projects.Select(p => p.Name).ToList();
                }
                // Runs after the list changes, whether it was cleared or reloaded, so errors tied
                // to the project list are recalculated.
                Validate(this);
                CreateApplicationCommand.RaiseCanExecuteChanged();
            }
            catch (Exception e)
            {
                // A failed lookup leaves ProjectList and the validation state as they were.
                _logger.Info("Update project list failed.", e);
            }
        }

        #endregion

        private string _applicationName;
        public string ApplicationName
        {
            get
            {
                return _applicationName;
            }
            set
            {
                if (_applicationName == value) return;
                _applicationName = value;
                RaisePropertyChanged(nameof(ApplicationName));
                // Each edit revalidates, and because the command's CanExecute reads HasErrors, the
                // command must be told to requery afterwards.
                Validate(this);
                CreateApplicationCommand.RaiseCanExecuteChanged();
            }
        }

        private string _description;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description == value) return;
                _description = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        /// <summary>
        /// Progress stages shown in order while creating. Each lasts RETRY_DELAY_MM, so all five
        /// take about 50 seconds unless creation ends earlier.
        /// </summary>
        private ProjectCreationStatus[] _creationStatusArray = new[] { ProjectCreationStatus.Start, ProjectCreationStatus.EstablishFolder, ProjectCreationStatus.GenerateObject, ProjectCreationStatus.CheckStatus, ProjectCreationStatus.Configure };
        private ProjectCreationStatus _creationStatus;
        public ProjectCreationStatus CreationStatus
        {
            get
            {
                return _creationStatus;
            }
            private set
            {
                if (_creationStatus == value) return;
                _creationStatus = value;
                RaisePropertyChanged(nameof(CreationStatus));
                // IsCreating is derived from CreationStatus, so it is announced alongside it.
                RaisePropertyChanged(nameof(IsCreating));
            }
        }

        /// <summary>
        /// True for every status except Finish and Error; UpdateCreationStatus uses it as its stop
        /// signal.
        /// </summary>
        public bool IsCreating => CreationStatus != ProjectCreationStatus.Finish && CreationStatus != ProjectCreationStatus.Error;

        List<string> _projectList;
        public List<string> ProjectList
        {
            get
            {
                // Never returns null: before any list is loaded, a fresh empty list is returned.
                return _projectList ?? new List<string>();
            }
            private set
            {
                if (_projectList == value) return;
                _projectList = value;
            }
        }

        private RelayCommand _createApplicationCommand;
        public RelayCommand CreateApplicationCommand
        {
            // Created once, on first access. RunModal runs the creation with this dialog's window
            // id and messenger, and the command is enabled only while validation reports no
            // errors.
            get { return _createApplicationCommand ?? (_createApplicationCommand = new RelayCommand(async () => await TaskExtensions.RunModal(ExecuteCreateApplication(), WindowId, MessengerInstance), () => !HasErrors)); }
        }

        private async Task ExecuteCreateApplication()
        {
            try
            {
                // Started without awaiting, so progress stages advance while the server calls
                // below run.
                UpdateCreationStatus().RunAsyncNoAwait(null);

                EnvironmentDTO envDTO = SelectedEnvironment?.EnvironmentDTO;
                await _apiDataServiceActions.CreateNewApplication(envDTO, ApplicationName, Description, true);
                // Polls until the lookup stops throwing WorkstationWebException, so the created
                // application can be read back.
                ProjectDTO newApplication = await RetryGetApplication(envDTO, ApplicationName);
                // A missing result, or one without an Id, is not added to the environment, yet the
                // flow still ends as Finish.
                if (newApplication != null && newApplication.Id != null)
                {
                    await _environmentService.AddNewProjectToEnvironment(SelectedEnvironment, newApplication);
                }
                CreationStatus = ProjectCreationStatus.Finish;
            }
            catch (OperationCanceledException oce)
            {
                // Cancellation marks the status as Error and closes the window without an error
                // popup.
                _logger.Debug("Operation Canceled", oce);
                CreationStatus = ProjectCreationStatus.Error;
                MessengerInstance.Send(WindowActionMessage(WindowActions.Close), WindowId);
            }
            catch (Exception e)
            {
                // Other failures, including running out of retries, show a popup and leave the
                // dialog open with status Error.
                MessageBoxHelpers.PopupErrorMessage(e, _constantsService.CREATE_APPLICATION_FAILED, WindowId, MessengerInstance);
                CreationStatus = ProjectCreationStatus.Error;
            }
        }

        /// <summary>
        /// Walks the stages in _creationStatusArray, setting each one and then waiting
        /// RETRY_DELAY_MM. Before each stage it checks IsCreating, so once Finish or Error is set,
        /// the next check returns instead of overwriting it. For example, if creation finishes 15 s
        /// in, the loop is inside the second stage's delay and returns when it wakes at 20 s.
        /// </summary>
        private async Task UpdateCreationStatus()
        {
            foreach (var status in _creationStatusArray)
            {
                if (IsCreating)
                {
                    CreationStatus = status;
                    await Task.Delay(RETRY_DELAY_MM);
                }
                else
                {
                    return;
                }

            }
        }

        /// <summary>
        /// Tries the lookup up to MAX_RETRIES times. Only WorkstationWebException leads to a wait
        /// and another try; any other exception leaves at once. If every try fails, it throws with
        /// the formatted message naming the application and the environment.
        /// </summary>
        private async Task<ProjectDTO> RetryGetApplication(EnvironmentDTO envDTO, string applicationName)
        {
            for (int currentRetry = 0; currentRetry < MAX_RETRIES; currentRetry++)
            {
                try
                {
                    return await _apiDataServiceLookups.GetProject(envDTO, ApplicationName);

                }
                catch (WorkstationWebException)
                {
                    await Task.Delay(RETRY_DELAY_MM);
                    continue;
                }
            }
            throw new Exception(string.Format(_constantsService.FIND_APPLICATION_FAILED, applicationName, envDTO.EnvironmentName));
        }

        private RelayCommand _closeCommand;
        public RelayCommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new RelayCommand(() =>
                {

                    // Close and Cancel reach the window through the messenger, addressed with
                    // WindowId as the token.
                    MessengerInstance.Send(WindowActionMessage(WindowActions.Close), WindowId);
                }));
            }
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    MessengerInstance.Send(WindowActionMessage(WindowActions.Cancel), WindowId);
                }));
            }
        }

        /// <summary>
        /// The message that makes this dialog's window close or cancel.
        /// </summary>
        private static GenericMessage<WindowActions> WindowActionMessage(WindowActions action)
        {
            return new GenericMessage<WindowActions>(action);
        }
    }
}
