/*
 * Validates project property text fields. Each cache memory limit, when set, must parse as an
 * integer from 1 to MAX_MEMORY_MB. Once quotas are loaded, the project data quota must be a
 * positive integer unless it equals the localized unlimited or default text, and every user quota
 * item must report itself valid.
 */
using FluentValidation;

using Workstation.ViewModel.Services;
using Workstation.ViewModel.PropertiesViewModels;

namespace Workstation.ViewModel.Validators
{
    public class ProjectPropertiesViewModelValidator : AbstractValidator<ProjectPropertiesViewModel>
    {
        private readonly ILocalizedConstantsService _constantsService;

        /// <summary>
        /// Upper bound for both cache memory fields; the value is also formatted into the limit
        /// message.
        /// </summary>
        const int MAX_MEMORY_MB = 1048576;

        public ProjectPropertiesViewModelValidator(ILocalizedConstantsService constantsService)
        {
            _constantsService = constantsService;

            // Stopping at the first failure means the int.Parse in each second Must runs only on
            // text that TryParse already accepted.
            CascadeMode = CascadeMode.StopOnFirstFailure;

            When(vm => vm.DocumentCacheMaxMemory != null, () =>
            {
                // Example: "0" and "abc" fail the first check; "2000000" passes it but fails the
                // second because it exceeds 1048576.
                RuleFor(vm => vm.DocumentCacheMaxMemory)
                    .Must((val) => { int out_val; return int.TryParse(val, out out_val) && out_val >= 1; })
                    .WithMessage(_constantsService.InvalidIntegerText)
                    .Must((val) => { return int.Parse(val) <= MAX_MEMORY_MB; })
                    .WithMessage(string.Format(_constantsService.MaxMemoryExceedTextFormat, MAX_MEMORY_MB));
            });

            When(vm => vm.ReportCacheMaxMemory != null, () =>
            {
                RuleFor(vm => vm.ReportCacheMaxMemory)
                    .Must((val) => { int out_val; return int.TryParse(val, out out_val) && out_val >= 1; })
                    .WithMessage(_constantsService.InvalidIntegerText)
                    .Must((val) => { return int.Parse(val) <= MAX_MEMORY_MB; })
                    .WithMessage(string.Format(_constantsService.MaxMemoryExceedTextFormat, MAX_MEMORY_MB));
            });

            // The quota text is compared with the localized strings for unlimited and default, and
            // either one skips the number check.
            When(vm => vm.IsQuotaLoaded && !(string.Equals(vm.ProjectDataQuota, _constantsService.Unlimited) || string.Equals(vm.ProjectDataQuota, _constantsService.DefaultQuota)), () =>
                {
                    RuleFor(vm => vm.ProjectDataQuota)
                        .Must((val) => { int out_val; return int.TryParse(val, out out_val) && out_val >= 1; })
                        .WithMessage(_constantsService.InvalidQuotaSizeText);
                });

            When(vm => vm.IsQuotaLoaded, () =>
            {
                // Relies on each item's own IsValid flag; this validator supplies no message for
                // these failures.
                RuleForEach(vm => vm.UsersQuotaList)
                .Must(dataItem => dataItem.IsValid);
            });
        }
    }
}
