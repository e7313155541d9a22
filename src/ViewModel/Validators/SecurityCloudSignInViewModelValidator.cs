/*
 * Requires a non-empty, well-formed email and a non-empty encrypted password, reporting failures
 * with FluentValidation's default messages.
 */
using FluentValidation;

namespace Workstation.ViewModel.Validators
{
    public class SecurityCloudSignInViewModelValidator : AbstractValidator<SecurityCloudSignInViewModel>
    {
        public SecurityCloudSignInViewModelValidator()
        {
            RuleFor(svm => svm.Email).NotEmpty().EmailAddress();
            RuleFor(svm => svm.EncryptedPassword).NotEmpty();
        }
    }
}
