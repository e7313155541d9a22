/*
 * Fetches recommended objects for a single object, page by page. It validates the input and then
 * builds a callback that loads one page for one project. That callback is handed to
 * RestObjectLoadHelper along with a page size, and the helper feeds partial results to the
 * caller's callback. Each page keeps only recommendations from the supplied project list and wraps
 * each one with its matching project. Errors from the paging calls are not thrown. Instead they
 * are gathered into one AggregateException for an optional callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Services;
using Workstation.Model.Services.RestServer;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Services
{
    public class RecommendationService : IRecommendationService
    {
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// Passed to the paging helper as the limit for each request.
        /// </summary>
        const int ITEMS_PER_PAGE = 200;

        public RecommendationService(IAPIDataServiceActions apiServiceActions, ILocalizedConstantsService localizedConstantsService)
        {
            _apiServiceActions = apiServiceActions;
            _localizedConstantsService = localizedConstantsService;
        }

        public async Task GetRecommendations(RestObject restObject,
            List<RestProject> restProjectsList,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack,
            CancellationToken token = default(CancellationToken))
        {
            // Null-conditional reads let a null restObject or project reach validation, which
            // rejects it as a null envDto rather than a NullReferenceException.
            var objectId = restObject?.Id;

            var project = restObject?.Project;
            var envDto = project?.EnvironmentDTO;
            var projectDto = project?.ProjectDTO;

            // Checks run in a fixed order (environment, project, id, project list), so only the
            // first failure is reported.
            ValidateInputParameters(restProjectsList, envDto, projectDto, objectId);

            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> recommendationRestCall =
                async (restProject, offset, limit) =>
                {
                    var recommendationsResult = await _apiServiceActions.GetRecommendations(restProject.EnvironmentDTO, restProject.ProjectDTO, objectId, offset, limit, token);
                    // A recommendation whose ProjectId is not in restProjectsList is dropped. For
                    // example, with projects A and B, a DTO for project C never reaches the
                    // caller. If the API returns a null Result, the page's Result is null too.
                    var dtoList = recommendationsResult.Result?.Where(y => restProjectsList.Any(x => x.Id == y.ProjectId))
                        .Select(dto => EVRELORDataObjectHelper.Create(restProjectsList.FirstOrDefault(x => x.Id == dto.ProjectId), dto));

                    var result = new PaginationResult<IWorkstationObject>()
                    {
                        Result = dtoList,
                        TotalItems = recommendationsResult.TotalItems
                    };

                    return result;
                };

            var callErrors = await RestObjectLoadHelper.PerformCallPagePerProjectPage(project, recommendationRestCall, partialResultCallBack, ITEMS_PER_PAGE, token);
            // With no exceptionsCallBack, the collected errors are discarded and the method still
            // completes normally.
            if (callErrors.Count > 0 && exceptionsCallBack != null)
            {
                var exception = new AggregateException(callErrors);
                exceptionsCallBack(exception);
            }
        }

        private void ValidateInputParameters(List<RestProject> restProjectsList, EnvironmentDTO envDto, ProjectDTO projectDto, string objectId)
        {
            EnsureObjectNotNull(envDto, nameof(envDto));
            EnsureObjectNotNull(projectDto, nameof(projectDto));
            EnsureValidId(objectId, nameof(objectId));
            EnsureObjectNotNull(restProjectsList, nameof(restProjectsList));
        }

        private void EnsureObjectNotNull(object obj, string propertyName)
        {
            if (obj == null)
            {
                // Wraps the localized invalid-value text, with the parameter name attached, in an
                // ArgumentException.
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, propertyName);
            }
        }

        private void EnsureValidId(string id, string propertyName)
        {
            // Rejects null, empty and whitespace-only ids alike.
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ID_PROVIDED, propertyName);
            }
        }
    }
}
