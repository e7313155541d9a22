using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.Validators
{
    public class ConnectionViewModelValidator : AbstractValidator<ConnectionViewModel>
    {
        private IEnvironmentService _envService;
        
        /// <summary>
        /// Used by the validation engine to validate the proposed environment
        /// </summary>
        /// <param name="instance">The view model that supplies the proposed environment</param>
        /// <param name="value">Not used</param>
        /// <param name="token">validation cancellation token</param>
        /// <returns>Async wrapper for the result</returns>
        private async Task<bool> envIsUnique<TProperty>(ConnectionViewModel instance, TProperty value, CancellationToken token)
        {
            var proposedEnv = instance.GetProposedEnvironment();
            var result = await _envService.IsUniqueInDatabase(proposedEnv);
            return result;
        }

        /// <summary>
        /// Used by the validation engine to validate the proposed environment's name
        /// </summary>
        /// <param name="instance">The view model that supplies the proposed environment</param>
        /// <param name="value">Not used</param>
        /// <param name="token">validation cancellation token</param>
        /// <returns>Async wrapper for the result</returns>
        private async Task<bool> envNameIsUnique<TProperty>(ConnectionViewModel instance,  TProperty value, CancellationToken token)
        {
            var proposedEnv = instance.GetProposedEnvironment();

            // With no proposed environment or no name, the name counts as unique.
            if (proposedEnv != null && proposedEnv.EnvironmentName != null)
            {
                // Only RestEnvironment entries are compared, trimmed and case-insensitively, and
                // the entry with the proposed environment's own Id is skipped so an edited
                // connection does not clash with itself; " Prod" and "prod" are duplicates.
                IReadOnlyDictionary<string, IWorkstationEnvironment> environments = await _envService.GetEnvironments(ConnectionStatus.Disconnected);
                string envName = proposedEnv.EnvironmentName.Trim().ToLower();
                return environments.Values.Where(e => e is Model.Domain.RestServer.RestEnvironment).FirstOrDefault(e => e.Name.Trim().ToLower() == envName && e.Id != proposedEnv.Id.ToString()) == null;
            }

            return true;
        }

        public ConnectionViewModelValidator(IEnvironmentService envService,
            ILocalizedConstantsService localizedConstantsService)
        {
            //If a failure occurs in a rule chain, we continue to execute the others.  Unless otherwise specified.
            this.CascadeMode = CascadeMode.Continue;
            _envService = envService;
            RuleFor(cvm => cvm.ServerUrl)
                .NotEmpty()
                .WithMessage(localizedConstantsService.INVALID_EMPTY_URL_ERROR)
                .Must(val => val.IsValidUri())
                .WithMessage(localizedConstantsService.INVALID_EMPTY_URL_ERROR);

            RuleFor(cvm => cvm.AuthenticationMode).NotEmpty();

            // This check runs in the default rule set, so every validation queries the environment
            // list.
            RuleFor(cvm => cvm.EnvironmentName)
                .MustAsync(envNameIsUnique)
                .WithMessage(localizedConstantsService.CONNECTION_INVALID_ENVIRONMENTNAME_ALREADY_FOUND);

            // Runs only when the "IsUnique" rule set is requested.
            this.RuleSet("IsUnique", () =>
            {
                // This sets the validator-wide cascade mode when the rule set is built, so it
                // replaces the Continue mode set above for every rule from then on.
                this.CascadeMode = CascadeMode.StopOnFirstFailure;

                this.RuleFor(cvm => cvm.ServerUrl)
                    .MustAsync(async (i, v, t) => await envIsUnique(i, v, t)).WithMessage(localizedConstantsService.ConnectionInvalidAlreadyFound);
            });
        }
    }
}
