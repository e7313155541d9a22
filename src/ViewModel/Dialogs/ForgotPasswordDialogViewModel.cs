/*
 * Drives a dialog that asks the cloud service to send a password-reset email to an entered
 * address. The email is validated through the base class whenever it changes, and each validation
 * re-queries the reset command, which is enabled only while HasErrors is false. When run, the
 * command awaits the service call and shows an info popup on success. A failed response becomes a
 * validation error on Email, and a thrown exception becomes an error popup.
 */
using FluentValidation;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Diagnostics.CodeAnalysis;
using Workstation.Model.Services.Cloud;
using Workstation.Utils;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Dialogs
{
    public class ForgotPasswordDialogViewModel : ValidateWorkstationViewModelBase<ForgotPasswordDialogViewModel>
    {
        readonly ICloudManagerServices _cloudEnvironmentService;

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3#", Justification = "Will add validation later when we add validation to the external interface"), SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "OK"), SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly", MessageId = "1#", Justification = "OK")]
        public ForgotPasswordDialogViewModel(AbstractValidator<ForgotPasswordDialogViewModel> validator, IMessenger localMessenger, ICloudManagerServices cloudService)
        {
            _validator = validator;
            MessengerInstance = localMessenger;

            _cloudEnvironmentService = cloudService;
        }
     

        /// <summary>
        /// Sets the starting address without going through the Email setter, so a null or empty
        /// address raises no validation errors before the user types; a non-empty one is validated
        /// at once so the command state is right when the dialog opens.
        /// </summary>
        public void Initialize(string email)
        {
            _email = email;
            RaisePropertyChanged("Email");
            if (!String.IsNullOrEmpty(email))
            {
                Validate();
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
                Validate();
            }
        }

        private void Validate()
        {
            Validate(this);
            // Validation changes HasErrors, which the command's can-execute check reads, so the
            // command must re-query after every validation run.
            ResetPasswordCommand.RaiseCanExecuteChanged();
        }

        private RelayCommand _resetPasswordCommand;
        public RelayCommand ResetPasswordCommand
        {
            get
            {
                return _resetPasswordCommand ?? (_resetPasswordCommand = new RelayCommand(
                    async () =>
                        {
                            try
                            {
                                var response = await _cloudEnvironmentService.SendResetPasswordEmail(Email).RunModal(WindowId, MessengerInstance);

                                // A null response does not compare equal to true here, so it takes
                                // the failure path instead of throwing.
                                if (response?.IsSuccess == true)
                                {
                                    MessageBoxHelpers.PopupInfoMessage(Constants.RESET_SECURITY_CLOUD_PASSWORD_SUCCESS, WindowId, MessengerInstance);
                                }
                                else
                                {
                                    
                                    var errorMessage = response?.Message;

                                    // Falls back to a fixed message when the response is null or
                                    // carries no text, so the Email field always has an error to
                                    // show.
                                    if (String.IsNullOrEmpty(errorMessage))
                                    {
                                        errorMessage = Constants.RESET_PASSWORD_FAILED_INVALID_EMAIL;
                                    }

                                    var result = new FluentValidation.Results.ValidationFailure("Email", errorMessage);
                                    DisplayValidationFailure(result);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The command runs an async lambda, so exceptions are caught here;
                                // anything the call throws is shown as an error popup rather than
                                // as a field error.
                                MessageBoxHelpers.PopupErrorMessage(ex, Constants.RESET_SECURITY_CLOUD_PASSWORD_FAILED, WindowId, MessengerInstance);
                            }
                        }, () => !HasErrors, false));
            }
        }
    }
}
