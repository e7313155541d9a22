/*
 * Backs the login dialog, which edits credentials on its own EnvironmentDTO instance.
 * EnvironmentDto must be assigned first: UserName and IsRememberMeChecked read and write straight
 * through it, and Password stores its encrypted form on it. Each user name change revalidates and
 * requeries SaveConnection. SaveConnection is enabled only while there are no validation errors,
 * and it simply closes the window.
 */
using System;
using System.Security;
using FluentValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.DTO;
using Workstation.Utils.Secure;
using Workstation.View.Services;

namespace Workstation.ViewModel.Dialogs
{
    public class LoginAuthenticationDialogViewModel : ValidateWorkstationViewModelBase<LoginAuthenticationDialogViewModel>, IDisposable
    {
        EnvironmentDTO _environment;
        public bool IsRememberMeAllowed { get; set; } = true;

        /// <summary>
        /// Holds the typed password; only its encrypted form is placed on the DTO.
        /// </summary>
        SecureString _password = new SecureString();


        public LoginAuthenticationDialogViewModel(AbstractValidator<LoginAuthenticationDialogViewModel> validator, IMessenger localMessenger)
        {
            _validator = validator;
            MessengerInstance = localMessenger;
        }


        public string UserName
        {
            get { return EnvironmentDto.UserName; } set
            {
                if (EnvironmentDto.UserName == value) return;
                EnvironmentDto.UserName = value;
                RaisePropertyChanged(nameof(UserName));
                Validate();
            }
        }

        public bool IsRememberMeChecked
        {
            get { return EnvironmentDto.IsRememberMeChecked; }
            set
            {
                if (EnvironmentDto.IsRememberMeChecked == value) return;
                EnvironmentDto.IsRememberMeChecked = value;
                RaisePropertyChanged(nameof(IsRememberMeChecked));
            }
        }

        /// <summary>
        /// Assigning a different SecureString rewrites EncryptedPassword on the DTO; no property
        /// change is raised.
        /// </summary>
        public SecureString Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                EnvironmentDto.EncryptedPassword = value.Encrypt();
            }
        }

        public EnvironmentDTO EnvironmentDto
        {
            get
            {
                return _environment;
            }
            set
            {
                // Null and the same instance are ignored. Otherwise a new EnvironmentDTO is built
                // from value, so edits land on the dialog's instance rather than on value. The
                // password is then cleared and its empty encrypted form stored, so no earlier
                // password carries over.
                if (_environment == value || value == null) return;

                _environment = new EnvironmentDTO(value);
                Password.Clear();
                _environment.EncryptedPassword = Password.Encrypt();

                // An empty user name skips validation at this point.
                if (!string.IsNullOrEmpty(UserName))
                {
                    RaisePropertyChanged(nameof(UserName));
                    Validate();
                }
                RaisePropertyChanged(nameof(Password));
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, the password's SecureString is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Password.Dispose();
                _password.Dispose();
            }
        }
        RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(() =>
                {
                    var message = WindowActionMessage(WindowActions.Cancel);
                    MessengerInstance.Send(message, WindowId);
                }));
            }
        }

        private void Validate()
        {
            Validate(this);
            // The requery follows validation because SaveConnection's CanExecute reads HasErrors.
            SaveConnection.RaiseCanExecuteChanged();
        }
        private RelayCommand _saveConnection;
        public RelayCommand SaveConnection
        {
            get
            {
                return _saveConnection ?? (_saveConnection = new RelayCommand(() =>
                {
                    // Saving only sends Close to the window, rather than Cancel; no other work is
                    // done here.
                    MessengerInstance.Send(WindowActionMessage(WindowActions.Close), WindowId);
                }, () => !HasErrors));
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
