/*
 * Holds two validators: a forgot-password email that must be present and well formed, and a login
 * user name that must be present. Both stop at the first failing check in a chain.
 */
using FluentValidation;
using Workstation.ViewModel.Dialogs;
using Workstation.Utils;

namespace Workstation.ViewModel.Validators
{
    public class ForgotPasswordViewModelValidator : AbstractValidator<ForgotPasswordDialogViewModel>
    {

        public ForgotPasswordViewModelValidator()
        {
            this.CascadeMode = CascadeMode.StopOnFirstFailure;

            // WithMessage binds only to EmailAddress, so an empty email reports FluentValidation's
            // default NotEmpty message and, because of StopOnFirstFailure, nothing else.
            RuleFor(fvm => fvm.Email)
                .NotEmpty()
                .EmailAddress()
                .WithMessage(Constants.FORGOT_PASSWORD_INVALID_EMAIL_MESSAGE);
        }
    }

    public class LoginAuthenticationViewModelValidator : AbstractValidator<LoginAuthenticationDialogViewModel>
    {
        public LoginAuthenticationViewModelValidator()
        {
            this.CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(fvm => fvm.UserName)
                .NotEmpty()
                .WithMessage(Constants.USER_NAME_INVALID_MESSAGE);
        }

    }

}
