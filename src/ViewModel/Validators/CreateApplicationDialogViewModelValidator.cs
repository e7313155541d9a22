/*
 * Validates the create-application dialog: an environment must be selected and the application
 * name must be non-empty and not already in the dialog's project list.
 */
namespace Workstation.ViewModel.Validators
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using FluentValidation;

    using Workstation.Model.Infrastructures;
    using Workstation.ViewModel.Dialogs;
    using Workstation.ViewModel.Services;
    using Workstation.Utils;

    public class CreateApplicationDialogViewModelValidator : AbstractValidator<CreateApplicationDialogViewModel>
    {
        private readonly ILocalizedConstantsService _constantsService;
        public CreateApplicationDialogViewModelValidator(ILocalizedConstantsService constantsService)
        {
            this._constantsService = constantsService;
            // Continue lets every check on a rule run, so each one can report its own message.
            this.CascadeMode = CascadeMode.Continue;

            RuleFor(vm => vm.SelectedEnvironment).NotEmpty();
            RuleFor(vm => vm.ApplicationName).NotEmpty().WithMessage(_constantsService.APPLICATION_NAME_EMPTY);
            // Matching ignores case, so "Sales" is rejected when the list holds "sales"; any name
            // passes when the list is empty.
            RuleFor(vm => vm.ApplicationName).Must((vm, val) =>
            {
                if (vm.ProjectList.IsEmpty())
                    return true;
                else
                    return !vm.ProjectList.Any(p => string.Equals(p, val, StringComparison.OrdinalIgnoreCase));
            }).WithMessage(_constantsService.APPLICATION_NAME_EXISTS);

        }
    }
}
