/*
 * Backs a cloud sign-in dialog. Email and the encrypted password are validated on every
 * assignment, and that result enables or disables the sign-in command. Sign-in runs the cloud
 * service call modally for this window. Success broadcasts a sign-in action and closes the window,
 * while a failed result or an exception shows an error message box through the local messenger.
 * Two more commands open the cloud manager site in a browser or ask for a forgot-password dialog.
 */
namespace Workstation.ViewModel
{
    using System;
    using System.Windows;

    using FluentValidation;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Workstation.Model.Enums;
    using Workstation.Model.Domain.Cloud;
    using Workstation.Model.Services.Cloud;
    using Workstation.View.Services;
    using Workstation.ViewModel.Services;
    using Workstation.Utils;
    using Workstation.ViewModel.Extensions;
    using Workstation.ViewModel.Enums;

    public class SecurityCloudSignInViewModel : ValidateWorkstationViewModelBase<SecurityCloudSignInViewModel>
    {
        private readonly ICloudManagerServices _cloudEnvironmentService;
        private ISettings _settings;
        private IOpenWebBrowserService _openWebBrowserService;

        private string _email;
        private string _encryptedPassword;

        private RelayCommand _signInCommand;
        private RelayCommand _createCloudAccountCommand;
        private RelayCommand _resetPasswordCommand;

        public SecurityCloudSignInViewModel(AbstractValidator<SecurityCloudSignInViewModel> validator, IMessenger localMessenger, ICloudManagerServices cloudService, ISettings settings, IOpenWebBrowserService openWebBrowserService)
        {
            this._validator = validator;
            this.MessengerInstance = localMessenger;
            this._cloudEnvironmentService = cloudService;
            this._settings = settings;
            this._openWebBrowserService = openWebBrowserService;
        }

        public string Email
        {
            get { return this._email; }
            set
            {
                this._email = value;
                this.RaisePropertyChanged("Email");
                // Validation runs on every change, so the sign-in command's enabled state follows
                // the input right away.
                Validate();
            }
        }

        private void Validate()
        {
            this.Validate(this);
            this.SignInCommand.RaiseCanExecuteChanged();
        }

        public string EncryptedPassword
        {
            get { return this._encryptedPassword; }
            set
            {
                // No change notification is raised for this property; only the validation result
                // and the command state are updated.
                this._encryptedPassword = value;
                Validate();
            }
        }

        public RelayCommand SignInCommand
        {
            // CanExecute is !HasErrors, which is false until a validation has passed, because
            // HasErrors is true while no result exists yet.
            get { return this._signInCommand ?? (this._signInCommand = new RelayCommand(async () =>
                 {
                     try
                     {
                         // Any result other than true, including false, takes the failure branch
                         // and shows the error box.
                         var signedIn = await _cloudEnvironmentService.SignIn(Email, EncryptedPassword).RunModal(this.WindowId, this.MessengerInstance);
                         if (signedIn == true)
                         {
                             // The sign-in action is sent without a token, while the close message
                             // is limited to this window's id.
                             this.MessengerInstance.Send(new GenericMessage<CloudEnvironmentAction>(CloudEnvironmentAction.SignIn));
                             this.MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), this.WindowId);
                         }
                         else
                         {
                             // This branch only logs a warning and shows the box; the window stays
                             // open so the user can retry.
                             _logger.Warn("Sign in failed. Maybe create session failed.");
                             var signFailed = new CreateMessageBoxMessage(this.WindowId, Constants.LOGIN_SECURITY_CLOUD_FAILED, null, WorkstationMessageBoxButton.OK, MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK);
                             this.MessengerInstance.Send(signFailed);
                         }

                     }
                     catch (Exception e)
                     {
                         // Unlike the branch where the result is not true, the exception message
                         // is attached to the box as additional information.
                         var err = Workstation.Utils.Constants.LOGIN_SECURITY_CLOUD_FAILED;
                         _logger.Warn(err, e);
                         //In case that exception happened during cloud sign session, return correct error message.
                         var signFailed = new CreateMessageBoxMessage(this.WindowId, err, null, WorkstationMessageBoxButton.OK, MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
                         {
                             AdditionalInformation = e.Message
                         };

                         this.MessengerInstance.Send(signFailed);

                     }
                 } ,() => {return !this.HasErrors;})); }
        }


        public RelayCommand CreateCloudAccountCommand
        {
            get { return _createCloudAccountCommand ?? (_createCloudAccountCommand = new RelayCommand(() =>
            {
                CreateCloudAccount();                
            })); }
        }

        /// <summary>
        /// Call this method to open cloudHome site where use can create new account.
        /// </summary>
        private void CreateCloudAccount()
        {
            // The null-conditional yields null when the settings have no cloud manager entry.
            var cloudHome = this._settings.CloudManager?.ServerURL;
            // The URL may be null when no cloud manager is configured; the service then shows its
            // error box over this window.
            this._openWebBrowserService.OpenWebBrowser(cloudHome, parentWindowId: this.WindowId);
        }

        public RelayCommand ResetPasswordCommand
        {
            get { return this._resetPasswordCommand ?? (this._resetPasswordCommand = new RelayCommand(() =>
            {
                // The current email is passed as it is, whether or not it has passed validation,
                // together with this window's id.
                var forgotPasswordMessage = new CreateForgotPasswordDialogMessage(this.Email, this.WindowId);
                this.MessengerInstance.Send(forgotPasswordMessage);
            })); }
        }
    }
}
