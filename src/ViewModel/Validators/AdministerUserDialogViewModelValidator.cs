/*
 * Validates the user administration dialog with FluentValidation. With CascadeMode.Continue, every
 * rule in a chain runs. The default rules check the environment, login ID, full name, email and
 * password confirmation. The server-side check that a login ID is free runs only when the
 * "IsLoginIDAvailable" rule set is requested.
 */
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Utils.Secure;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Validators
{
    /// <summary>
    /// Validation engine for <see cref="AdministerUserDialogViewModel"/>
    /// </summary>
    public class AdministerUserDialogViewModelValidator : AbstractValidator<AdministerUserDialogViewModel>
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IUserManagementService _userManagementService;

        /// <summary>
        /// The login ID is read from the instance, not from value, and is lowercased before the
        /// service is asked. A blank ID or a non-REST environment passes without a server call; a
        /// blank ID is already reported by the NotEmpty rule.
        /// </summary>
        private async Task<bool> loginIDIsAvailable<TProperty>(AdministerUserDialogViewModel instance, TProperty value, CancellationToken token)
        {
            var loginID = instance.LoginID?.ToLower();
            var restEnv = instance.SelectedEnvironment as RestEnvironment;

            if (!string.IsNullOrWhiteSpace(loginID) && restEnv != null)
            {
                var result = await _userManagementService.IsLoginIDAvailable(restEnv, loginID);
                return result;
            }

            return true;
        }

        public AdministerUserDialogViewModelValidator(
            ILocalizedConstantsService localizedConstantsService,
            IUserManagementService userManagementService)
        {
            _localizedConstantsService = localizedConstantsService;
            _userManagementService = userManagementService;

            //If a failure occurs in a rule chain, we continue to execute the others.  Unless otherwise specified.
            this.CascadeMode = CascadeMode.Continue;

            this.RuleFor(cuvm => cuvm.SelectedEnvironment).NotEmpty();

            this.RuleFor(cuvm => cuvm.LoginID).NotEmpty().WithMessage(_localizedConstantsService.LOGINID_NOT_EMPTY);

            this.RuleFor(cuvm => cuvm.FullName).NotEmpty().WithMessage(_localizedConstantsService.FullNameNotEmpty);
            
            // Email is required only when creating a user, not when IsEditUser is set. The format
            // rule runs only for non-blank input, so an edit with no email passes both rules.
            this.RuleFor(cuvm => cuvm.EmailAddress).NotEmpty().WithMessage(_localizedConstantsService.EMAIL_NOT_EMPTY)
                .Unless(y => y.IsEditUser);
            this.RuleFor(cuvm => cuvm.EmailAddress).EmailAddress().WithMessage(_localizedConstantsService.EMAIL_NOT_VALID).Unless(x => string.IsNullOrWhiteSpace(x.EmailAddress));

            // Confirmation is compared with the Password property through the secure-string
            // IsEqualTo helper.
            this.RuleFor(cuvm => cuvm.ConfirmPassword).Must((vm, val) => { return val.IsEqualTo(vm.Password); }).WithMessage(_localizedConstantsService.PASSWORDS_DO_NOT_MATCH);

            this.RuleSet("IsLoginIDAvailable", () =>
            {
                this.RuleFor(cuvm => cuvm.LoginID).MustAsync(async (i, v, t) => await loginIDIsAvailable(i, v, t)).WithMessage(_localizedConstantsService.LOGIN_ID_UNAVAILABLE);
            });
        }
    }
}
