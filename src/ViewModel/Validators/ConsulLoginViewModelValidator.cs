/*
 * Requires a non-empty user name on the Consul login dialog, stopping each rule at its first
 * failure.
 */
using FluentValidation;
using Workstation.Utils;
using Workstation.ViewModel.MainMenu;

namespace Workstation.ViewModel.Validators
{
    public class ConsulLoginViewModelValidator : AbstractValidator<ConsulLoginDialogViewModel>
    {
        public ConsulLoginViewModelValidator()
        {
            CascadeMode = CascadeMode.StopOnFirstFailure;
            RuleFor(cvm => cvm.UserName).NotEmpty().WithMessage(Constants.USER_NAME_INVALID_MESSAGE);
        }
    }
}
