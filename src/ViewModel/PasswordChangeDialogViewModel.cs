/*
 * Backs a password-change dialog. It holds the new password and its retype as SecureStrings and
 * checks them with the injected validator. Continue stores the encrypted password and asks the
 * window to close, while Cancel asks it to cancel. Both messages go over the local messenger with
 * the window id as token.
 */
namespace Workstation.ViewModel
{
    using FluentValidation;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using Workstation.View.Services;
    using Workstation.Utils.Secure;
    using System.Security;

    public class PasswordChangeDialogViewModel : ValidateWorkstationViewModelBase<PasswordChangeDialogViewModel>
    {
        private string _encryptedNewPassword;
        private SecureString _password;
        private SecureString _retypedPassword;

        private RelayCommand _continueCommand;
        private RelayCommand _cancelCommand;

        public PasswordChangeDialogViewModel(AbstractValidator<PasswordChangeDialogViewModel> validator,
            IMessenger localMessenger)
        {
            this._validator = validator;
            this.MessengerInstance = localMessenger;

            // No validation has run yet, so HasErrors is true and each of these assignments goes
            // through Validate, using the validator set just above.
            this.Password = string.Empty.ToSecureString();
            this.RetypedPassword = string.Empty.ToSecureString();
        }

        public string EncryptedNewPassword
        {
            get { return this._encryptedNewPassword; }
            private set { this._encryptedNewPassword = value; }
        }

        private void Validate()
        {
            this.Validate(this);
            this.ContinueCommand.RaiseCanExecuteChanged();
        }

        public SecureString Password
        {
            get { return this._password; }
            set
            {
                this._password = value;
                // Validation reruns on a change only while errors remain. Once the input has
                // passed, later changes are not checked until Continue validates again.
                if (this.HasErrors)
                {
                    Validate();
                }
            }
        }

        public SecureString RetypedPassword
        {
            get { return this._retypedPassword; }
            set
            {
                this._retypedPassword = value;
                if (this.HasErrors)
                {
                    Validate();
                }
            }
        }

        public RelayCommand ContinueCommand
        {
            get
            {
                return this._continueCommand ?? (this._continueCommand = new RelayCommand(() =>
                {
                    // Validates again because the setters stop validating after a passing result.
                    // The password is encrypted and the window closed only when this check passes.
                    this.Validate();
                    if (!this.HasErrors)
                    {
                        // EncryptedNewPassword stays null unless Continue succeeds.
                        this.EncryptedNewPassword = this.Password.Encrypt();
                        var changeNameMessage = new GenericMessage<WindowActions>(WindowActions.Close);
                        this.MessengerInstance.Send(changeNameMessage, this.WindowId);
                    }
                }));
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(() =>
                {
                    // Cancel sends no password and leaves EncryptedNewPassword unchanged.
                    var cancelMessage = new GenericMessage<WindowActions>(WindowActions.Cancel);
                    this.MessengerInstance.Send(cancelMessage, this.WindowId);
                }));
            }
        }
    }
}
