/*
 * Validates the generic login dialog: the login name must not be empty. Password checks sit in the
 * "PasswordEmptyValidate" rule set and run only when a caller asks for that set.
 */
namespace Workstation.ViewModel.Validators
{
    using FluentValidation;

    using Workstation.ViewModel.Services;

    public class GenericLoginViewModelValidator : AbstractValidator<GenericLoginDialogViewModel>
    {
        public GenericLoginViewModelValidator(ILocalizedConstantsService localizedConstantsService)
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(vm => vm.LoginName).NotEmpty().WithMessage(localizedConstantsService.USER_NAME_INVALID_MESSAGE);
            this.RuleSet(
                "PasswordEmptyValidate",
                () =>
                    {
                        CascadeMode = CascadeMode.StopOnFirstFailure;
                        // The message is a single space, so this failure carries no visible text.
                        RuleFor(vm => vm.Password).NotEmpty().WithMessage(" ");
                        // The condition keeps the Length check from running on a null password; it
                        // applies to every validator in this chain.
                        RuleFor(vm => vm.Password).Must(p => p.Length > 0)
                            .When(p => p.Password != null, ApplyConditionTo.AllValidators)
                            .WithMessage(localizedConstantsService.InvalidEmptyPassword);
                    });
        }
    }
}
