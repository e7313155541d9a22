/*
 * Checks only that the retyped password equals Password through the secure IsEqualTo helper, and
 * reports CHANGED_PASSWORDS_DO_NOT_MATCH otherwise.
 */
using FluentValidation;
using Workstation.Utils;
using Workstation.Utils.Secure;

namespace Workstation.ViewModel.Validators
{
    public class PasswordChangeDialogViewModelValidator : AbstractValidator<PasswordChangeDialogViewModel>
    {
        public PasswordChangeDialogViewModelValidator()
        {
            RuleFor(svm => svm.RetypedPassword)
               .Must((vm, val) => { return val.IsEqualTo(vm.Password); })
               .WithMessage(Constants.CHANGED_PASSWORDS_DO_NOT_MATCH);
        }
    }
}
