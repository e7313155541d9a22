/*
 * Remembers one RestProject per RestEnvironment, keyed by the environment's UniqueId, and forgets
 * it when a ChangeEnvironmentMessage reports a Disconnect or a Delete. Callers store the project
 * with AddPlatformAnalyticsConfigProject and read it back with GetPlatformAnalyticsConfigProject.
 * The read returns null for a null environment or id and for an environment with nothing stored.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Services.Rest
{
    public class RestEnvironmentPAManageService : IRestEnvironmentPAManageService
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IMessenger _messenger;

        //UniqueId(Environment) : PlatformAnalyticsConfigProject
        private Dictionary<string, RestProject> _paConfigProjectDictionary = new Dictionary<string, RestProject>();

        public RestEnvironmentPAManageService(ILocalizedConstantsService localizedConstantsService, IMessenger messenger)
        {
            _localizedConstantsService = localizedConstantsService;
            _messenger = messenger;
            // Register to discover when the environment changes, in order to remove the cached config project
            _messenger.Register<ChangeEnvironmentMessage>(this, HandleEnvironmentChanged);
        }

        private void HandleEnvironmentChanged(ChangeEnvironmentMessage changeEnvMsg)
        {
            // Any other change type keeps the cached projects.
            if (changeEnvMsg.ChangeType == EnvironmentAction.Disconnect || changeEnvMsg.ChangeType == EnvironmentAction.Delete)
            {
                // Entries that are not RestEnvironment are filtered out; removing an id that was
                // never stored does nothing, but a RestEnvironment with a null or empty UniqueId
                // makes the removal helper throw inside this handler.
                changeEnvMsg.WorkstationEnvironments.Values.Where(env => env is RestEnvironment).
                                                            ForEach(env => RemovePlatformAnalyticsConfigProject(env as RestEnvironment));
            }
        }

        public RestProject GetPlatformAnalyticsConfigProject(RestEnvironment restEnvironment)
        {
            // An empty id passes this check but never matches, because the add method rejects
            // empty ids.
            var targetEvnUniqueId = restEnvironment?.UniqueId;
            if (targetEvnUniqueId == null)
            {
                return null;
            }

            RestProject paConfigProject = null;
            _paConfigProjectDictionary.TryGetValue(targetEvnUniqueId, out paConfigProject);
            return paConfigProject;
        }

        public void AddPlatformAnalyticsConfigProject(RestEnvironment restEnvironment, RestProject restProject)
        {

            if (restEnvironment == null || restEnvironment.UniqueId.IsNullOrEmpty())
                throw new ArgumentNullException("restEnvironment", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            var targetEvnUniqueId = restEnvironment.UniqueId;
            // Indexer assignment overwrites an earlier project and also accepts null, which a
            // later read cannot tell apart from no entry.
            _paConfigProjectDictionary[targetEvnUniqueId] = restProject;
        }

        private void RemovePlatformAnalyticsConfigProject(RestEnvironment restEnvironment)
        {
            if (restEnvironment == null || restEnvironment.UniqueId.IsNullOrEmpty())
                throw new ArgumentNullException("restEnvironment", _localizedConstantsService.INVALID_VALUE_PROVIDED);

            var targetEvnUniqueId = restEnvironment.UniqueId;
            _paConfigProjectDictionary.Remove(targetEvnUniqueId);
        }
    }
}
