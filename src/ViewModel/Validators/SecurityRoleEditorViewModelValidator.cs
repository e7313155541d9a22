/*
 * Validates a security role name: it must be non-empty and, through an asynchronous server lookup,
 * not already taken in the role's environment. When an existing role is being edited and its name
 * is left unchanged, the lookup is skipped. If the lookup throws, the error is logged and the name
 * is treated as available.
 */
using FluentValidation;
using Common.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Validators
{
    public class SecurityRoleEditorViewModelValidator : AbstractValidator<SecurityRoleEditorViewModel>
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IUserManagementService _userManagementService;
        private readonly ILog _logger;

        /// <summary>
        /// Returns true without calling the service when the name is blank or the view model has no
        /// environment. The cancellation token is passed through to the service call.
        /// </summary>
        async Task<bool> IsSecurityRoleNameAvailable<TProperty>(SecurityRoleEditorViewModel vm, TProperty value, CancellationToken token)
        {
            RestEnvironment env = vm.Environment;
            string securityRoleName = value as string;
            try
            {
                if (!string.IsNullOrWhiteSpace(securityRoleName) && env != null)
                {
                    return await _userManagementService.IsSecurityRoleNameAvailable(env, securityRoleName, token);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and returning true lets validation pass
                // rather than block the user.
                _logger.Error(string.Format("Failed to check if Security Role name {0} already exists, skip the check", securityRoleName), ex);
                return true;
            }
        }


        public SecurityRoleEditorViewModelValidator(ILocalizedConstantsService localizedConstantsService, IUserManagementService userManagementService)
        {
            _logger = LogManager.GetLogger(GetType().FullName);
            _localizedConstantsService = localizedConstantsService;
            _userManagementService = userManagementService;

            // Continue lets both checks run; a blank name fails only the empty check, because the
            // availability method returns true for blank names.
            CascadeMode = CascadeMode.Continue;

            RuleFor(vm => vm.SecurityRoleName)
                .NotEmpty().WithMessage(_localizedConstantsService.EmptySecurityRoleNameWarning);
            RuleFor(vm => vm.SecurityRoleName)
                .MustAsync(async (vm, v, t) => {
                    // skip security role name check when user doesn't change display name of existing role
                    if (!vm.IsEditing || v != vm.SourceObject.Name)
                    {
                        return await IsSecurityRoleNameAvailable<string>(vm, v, t);
                    }
                    else
                    {
                        return true;
                    }
                })
                .WithMessage(_localizedConstantsService.DuplicateSecurityRoleNameWarning);
        }
    }
}
