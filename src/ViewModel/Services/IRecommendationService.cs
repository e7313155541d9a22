/*
 * Declares one recommendation lookup for a dossier across a project list. Results reach
 * partialResultCallBack and errors reach exceptionsCallBack, since the returned Task carries no
 * value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Domain;
using Workstation.Model.Extensions;

namespace Workstation.ViewModel.Services
{
    public interface IRecommendationService
    {
        Task GetRecommendations(RestObject restDossier, List<RestProject> restProjectsList, Action<IEnumerable<IWorkstationObject>> partialResultCallBack, 
            Action<AggregateException> exceptionsCallBack, CancellationToken token = default(CancellationToken));
    }
}
