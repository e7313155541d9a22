/*
 * Backs a login dialog that collects a login name and a password held as a SecureString, with the
 * title and OK text preset from localized constants. Changing either credential reruns the
 * injected validator, passes the result to UpdateValidationResults and refreshes the login
 * command's enabled state. The command, when enabled, sends a close message addressed by WindowId
 * through the messenger. Disposing releases the SecureString last assigned.
 */
using FluentValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.View.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;

using System;
using System.Security;

namespace Workstation.ViewModel
{
    public class GenericLoginDialogViewModel
        : ValidateWorkstationViewModelBase<GenericLoginDialogViewModel>,
        IGenericLoginDialogViewModel,
        IDisposable
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;

        private string _loginName;
        private SecureString _password;
        private string _title;
        private string _okButtonText;

        public GenericLoginDialogViewModel(
            AbstractValidator<GenericLoginDialogViewModel> validator,
            ILocalizedConstantsService localizedConstantsService,
            IMessenger messenger)
        {
            _validator = validator;
            _localizedConstantsService = localizedConstantsService;
            // These are only initial values; callers can replace them through the Title and
            // OKButtonText setters.
            _okButtonText = _localizedConstantsService.ConsulSSHLoginOKButtonText;
            _title = _localizedConstantsService.LoginAuthenticationTitleText;
            MessengerInstance = messenger;
        }

        /// <summary>
        /// Setting this does not revalidate by itself; the new value takes effect at the next
        /// LoginName or Password change.
        /// </summary>
        public bool AllowEmptyPassword { private get; set; } = true;

        #region Public Properties

        public string LoginName
        {
            get
            {
                return _loginName;
            }

            set
            {
                // Skips notification and revalidation when the value is unchanged; string equality
                // here compares contents.
                if (_loginName == value)
                {
                    return;
                }

                _loginName = value;
                RaisePropertyChanged();
                Validate();
            }
        }

        private void Validate()
        {
            // The default rules run first, and the "PasswordEmptyValidate" rule set runs only when
            // they pass and empty passwords are disallowed, so its result then replaces the first.
            // Example: a valid name with AllowEmptyPassword false stores only the second result.
            var validationResult = _validator.Validate(this);

            // Maybe the login dialog allowing an empty field or not
            if (validationResult.IsValid && !AllowEmptyPassword)
            {
                validationResult = _validator.Validate(this, ruleSet: "PasswordEmptyValidate");
            }

            UpdateValidationResults(validationResult);
            // Lets bound controls re-query CanExecute, which reads HasErrors after the new results
            // are applied.
            LoginCommand.RaiseCanExecuteChanged();
        }

        public SecureString Password
        {
            get
            {
                return _password;
            }

            set
            {
                // SecureString is compared by reference, so a new instance with the same
                // characters still triggers validation.
                if (_password == value)
                {
                    return;
                }

                _password = value;
                Validate();
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        public string OKButtonText
        {
            get
            {
                return _okButtonText;
            }

            set
            {
                _okButtonText = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand LoginCommand
        {
            get
            {
                // Created once and cached, so the RaiseCanExecuteChanged call in Validate reaches
                // the same instance the view is bound to.
                return _loginCommand ?? (_loginCommand = new RelayCommand(
                       () =>
                       {
                           // WindowId is the messenger token, so only recipients registered for
                           // that window's token receive the close request.
                           MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), this.WindowId);
                       },
                       () =>
                       {
                           return !this.HasErrors;
                       }));
            }
        }

        public string DescriptionText
        {
            get
            {
                return _descriptionText;
            }

            set
            {
                _descriptionText = value;
                RaisePropertyChanged();
            }
        }

        public string DetailDescriptionText
        {
            get
            {
                return _detailDescriptionText;
            }

            set
            {
                _detailDescriptionText = value;
                RaisePropertyChanged();
            }
        }

        #endregion Public Properties

        #region IDisposable Support

        private bool _disposeValue;
        private RelayCommand _loginCommand;
        private string _descriptionText;
        private string _detailDescriptionText;

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!_disposeValue)
            {
                _disposeValue = true;

                // The view model disposes the SecureString it holds, so a caller must not use that
                // instance after disposal.
                _password?.Dispose();
            }
        }

        #endregion IDisposable Support
    }
}
