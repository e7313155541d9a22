/*
 * Backs a login dialog that collects a user name and a secure password for a Consul project
 * belonging to a REST environment. Setting Environment copies that environment's Consul project
 * and user name. Every edit to the credentials re-runs validation and refreshes whether the
 * connect command may run. Connecting tests and saves the connection through the environment
 * service inside a modal wait. Success closes the window by messenger; failure shows the error as
 * a validation message on the user name.
 */
using FluentValidation;
using FluentValidation.Results;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
using System;
using System.ComponentModel;
using System.Security;
using System.Threading.Tasks;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Model.Domain.Consul;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel.MainMenu
{
    public class ConsulLoginDialogViewModel : ValidateWorkstationViewModelBase<ConsulLoginDialogViewModel>, IDisposable, IPasswordDataSource, INotifyPropertyChanged
    {
        #region private members
        /// <summary>
        /// Provides the cancellation token for the connection test and is disposed along with the
        /// password in Dispose.
        /// </summary>
        private readonly CancellationTokenHelper _cancellationTokenHelper = new CancellationTokenHelper();
        private RestEnvironment _environment;


        private bool disposedValue = false;        // To detect redundant calls
        private RelayCommand _cancelCommand;
        private RelayCommand _connectToConsul;
        private readonly IEnvironmentService _environmentService;

        private ILocalizedConstantsService _constantsService;

        /// <summary>
        /// Owned by this view model and disposed in Dispose; a replacement assigned through
        /// Password is disposed instead of the initial one.
        /// </summary>
        private SecureString _password = new SecureString();
        /// <summary>
        /// Starts without an environment, so UserName and Password work before Environment is
        /// assigned.
        /// </summary>
        private ConsulProject _consulProject = new ConsulProject(null);

        #endregion

        public ConsulLoginDialogViewModel(AbstractValidator<ConsulLoginDialogViewModel> validator, IMessenger localMessenger, IEnvironmentService environmentService, ILocalizedConstantsService constantsService)
        {
            _validator = validator;
            MessengerInstance = localMessenger;
            _environmentService = environmentService;
            _constantsService = constantsService;
        }

        public string UserName
        {
            get
            {
                return _consulProject.UserName;
            }
            set
            {
                // Equal values return early, so validation and command refresh run only on a real
                // change.
                if(_consulProject.UserName == value){return;}
                _consulProject.UserName = value;

                RaisePropertyChanged();
                ConnectionInfoModified();
            }
        }

        public SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                if(_password == value){return;}
                _password = value;
                // Keeps the project's encrypted copy in step with the secure string, since only
                // the project's DTO is sent when connecting.
                _consulProject.EncryptedPassword = value.Encrypt();
                ConnectionInfoModified();
            }
        }

        public ConsulProject ConsulProject => _consulProject;

        /// <summary>
        /// Assigns through the UserName property rather than the field so the change notification,
        /// validation and command refresh all run for the copied name.
        /// </summary>
        private void CreateCopiedConsulProject(RestEnvironment restEnvironment)
        {
            _consulProject = new ConsulProject(restEnvironment);
            var userName = restEnvironment?.ConsulProject.UserName;
            this.UserName = userName;
        }

        public RestEnvironment Environment
        {
            private get { return _environment; }
            set
            {
                // A null value is ignored and the previous environment and project are kept.
                if (value == null) { return; }
                _environment = value;
                CreateCopiedConsulProject(value);
            }
        }
        #region IDisposable Support
        /// <summary>
        /// Called when [dispose].
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless; the helper and password are released
            // only on the first call.
            if (!disposedValue)
            {
                disposedValue = true;

                _cancellationTokenHelper.Dispose();
                _password.Dispose();
            }
        }

        #endregion



        /// <summary>
        /// Tests the and save connection.
        /// </summary>
        /// <returns></returns>
        private async Task<bool> TestAndSaveConnection()
        {
            var token = _cancellationTokenHelper.MutexCancellationToken;
            // ConfigureAwait(true) resumes on the captured context, so the validation display and
            // command refresh below run back on that context.
            var pingResult = await _environmentService.TestAndSaveConsulConnection(Environment, ConsulProject.ProjectDTO, token).ConfigureAwait(true);
            if (pingResult.IsSuccess)
            {
                return true;
            }
            else
            {
                // A cancelled test returns false without showing any message.
                if (!token.IsCancellationRequested)
                {
                    if (pingResult.Status == Workstation.Model.Services.Rest.ConnectionTestResultValue.UnknownError)
                    {
                        var innerException = pingResult.InnerException;
                        var exceptionMessage = string.Empty;
                        // For an unknown error the text joins the inner exception's message with
                        // its own inner message, for example "Request failed" and "Connection
                        // refused" give "Request failed Connection refused".
                        if (!string.IsNullOrEmpty(innerException?.InnerException?.Message))
                        {
                            exceptionMessage = " " + innerException.InnerException.Message;
                        }
                        DisplayValidationFailure(new ValidationFailure(nameof(UserName),
                            $"{innerException?.Message}{exceptionMessage}"));
                    }
                    else
                    {
                        DisplayValidationFailure(new ValidationFailure(nameof(UserName),
                                pingResult.Status.GetConnectionErrorText(_constantsService)));
                    }
                    // Refreshes the command's enabled state, which depends on HasErrors, after the
                    // failure is displayed.
                    ConnectToConsulCommand.RaiseCanExecuteChanged();
                }
                return false;
            }
        }

        // raise events when the connection properties get changed.
        private void ConnectionInfoModified()
        {
            // Validation runs before the refresh so the connect command's can-execute check, which
            // reads HasErrors, sees the new result.
            Validate(this);
            ConnectToConsulCommand.RaiseCanExecuteChanged();
        }


        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public RelayCommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
        {
            // Closing is left to whatever listens for window actions on this dialog's WindowId
            // token.
            var msg = new GenericMessage<Workstation.View.Services.WindowActions>(View.Services.WindowActions.Cancel);
            MessengerInstance.Send(msg, WindowId);
        }));

        /// <summary>
        /// Gets the connect to consul command.
        /// </summary>
        public RelayCommand ConnectToConsulCommand => _connectToConsul
                            ?? (
                                    _connectToConsul = new RelayCommand
                                        (
                                            async () =>
                                            {
                                                // Enabled only while HasErrors is false; the test
                                                // runs through RunModal and the dialog is closed
                                                // only when it returns true.
                                                var connected = await TestAndSaveConnection().RunModal(WindowId, MessengerInstance);
                                                if (connected)
                                                {
                                                    MessengerInstance.Send(new GenericMessage<Workstation.View.Services.WindowActions>(View.Services.WindowActions.Close), WindowId);
                                                }
                                            },
                                            () => !HasErrors)
                        );
    }
}
