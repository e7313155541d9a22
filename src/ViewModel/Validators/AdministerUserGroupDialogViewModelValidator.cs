/*
 * Validates the user group dialog: an environment must be selected and the group name must not be
 * empty. The server-side name availability check is held in a separate rule set named
 * "IsUserGroupNameAvailable", so it runs only when a caller asks for that rule set, and because it
 * uses MustAsync it needs asynchronous validation.
 */
namespace Workstation.ViewModel.Validators
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Threading;
    using System.Threading.Tasks;

    using FluentValidation;

    using Workstation.Model.Domain.RestServer;
    using Workstation.Model.Infrastructures;
    using Workstation.ViewModel.Services;


    public class AdministerUserGroupDialogViewModelValidator : AbstractValidator<AdministerUserGroupDialogViewModel>
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IUserManagementService _userManagementService;

        /// <summary>
        /// Lower-cases the name before asking the service. It returns true, so the rule passes,
        /// when the name is null or whitespace or the selected environment is not a
        /// RestEnvironment.
        /// </summary>
        async Task<bool> UserGroupNameIsAvailable<TProperty>(AdministerUserGroupDialogViewModel instance, TProperty value, CancellationToken token)
        {
            var userGroupName = instance.UserGroupName?.ToLower();
            var environment = instance.SelectedEnvironment as RestEnvironment;

            if (!string.IsNullOrWhiteSpace(userGroupName) && environment != null)
            {
                return await _userManagementService.IsUserGroupNameAvailable(environment, userGroupName);
            }
            else
            {
                return true;
            }
        }

        public AdministerUserGroupDialogViewModelValidator(
            ILocalizedConstantsService localizedConstantsService, IUserManagementService userManagementService)
        {
            this._localizedConstantsService = localizedConstantsService;
            this._userManagementService = userManagementService;
            // Makes each rule stop at its first failing check.
            this.CascadeMode = CascadeMode.StopOnFirstFailure;

            RuleFor(cugvm => cugvm.SelectedEnvironment).NotEmpty();
            RuleFor(cugvm => cugvm.UserGroupName)
                .NotEmpty().WithMessage(localizedConstantsService.UserGroupNotEmpty);

            RuleSet("IsUserGroupNameAvailable", () => this.RuleFor(cuvm => cuvm.UserGroupName)
                    .MustAsync(async (i, v, t) => 
                            await this.UserGroupNameIsAvailable(i, v, t)).WithMessage(localizedConstantsService.USER_GROUP_NAME_UNAVAILABLE));
        }
    }
}
