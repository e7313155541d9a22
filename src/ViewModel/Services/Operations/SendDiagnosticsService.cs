/*
 * Collects diagnostics for a REST environment and uploads them. It runs a fixed dossier in the
 * environment's local platform analytics project and gathers each of its visualizations as JSON.
 * SendDiagnostics drives the flow. GetPADossierData executes the dossier, reads its hierarchy and
 * has GetDossierVisualizations fetch the visualizations, then wraps them in a JSON object with one
 * value array. UploadPADossierData posts to the configured diagnostics URL to get an upload
 * address, then puts that JSON there.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using static Workstation.Utils.Extensions.ObjectCheckerExtensions;
using RestEnvironment = Workstation.Model.Domain.RestServer.RestEnvironment;

namespace Workstation.ViewModel.Services.Operations
{
    public class SendDiagnosticsService : ISendDiagnosticsService
    {
        private readonly ILiveDossierService _liveDossierService;
        private readonly IRemoteDiagnosticsService _remoteDiagnosticsService;
        private readonly ILocalizedConstantsService _constantsService;
        private readonly ISettings _settings;


        public SendDiagnosticsService(ILiveDossierService liveDossierService,
            IRemoteDiagnosticsService remoteDiagnosticsService,
            ILocalizedConstantsService constantsService,
            ISettings settings)
        {
            _settings = settings;
            _liveDossierService = liveDossierService;
            _remoteDiagnosticsService = remoteDiagnosticsService;
            _constantsService = constantsService;
        }

        public async Task SendDiagnostics(RestEnvironment paEnv, CancellationToken cancellationToken = default(CancellationToken))
        {
            paEnv.EnsureObjectNotNull(nameof(paEnv));

            var env = paEnv.EnvironmentDTO;
            var project = paEnv.GetLocalPlatformAnalyticsProject()?.ProjectDTO;

            // A missing project ends the operation before any dossier call is made.
            if (project == null) throw new Exception(_constantsService.CannotFindPADetail);

            var dossierId = Constants.REMOTE_DIAGNOSTICS_DOSSIER_ID;

            var serializedPADDSetails = await GetPADossierData(env, project, dossierId, cancellationToken);

            await UploadPADossierData(serializedPADDSetails, cancellationToken);
        }


        private async Task<string> GetPADossierData(EnvironmentDTO env, ProjectDTO project, string dossierId, CancellationToken cancellationToken)
        {
            try
            {
                // The instance id from this execution is what every visualization request refers
                // to, so execution must happen before the fetches.
                var dossierInstance = await _liveDossierService.ExecuteDossier(env, project, new EVRELORObjectDTO{ Id = dossierId }, false);
                var dossierHierarchy = await _liveDossierService.GetDossierHierarchy(env, project, dossierId, cancellationToken);

                var dossierVisualizations = await GetDossierVisualizations(env, project, dossierId, dossierInstance, dossierHierarchy, cancellationToken);

                return JsonConvert.SerializeObject(new
                {
                    value = dossierVisualizations
                });
            }
            catch (Exception ex)
            {
                // A failure in execution, hierarchy reading or any visualization fetch is rethrown
                // under one localized message, with the cause kept as the inner exception.
                throw new Exception(_constantsService.GetDiagnosticsDataFailed, ex);
            }
        }

        private async Task<List<JToken>> GetDossierVisualizations(EnvironmentDTO env, ProjectDTO project, string dossierId,
            Workstation.Model.DTO.Rest.LiveDossier.DossierInstanceDTO dossierInstance, DossierHierarchyDTO dossierHierarchy,
            CancellationToken cancellationToken)
        {
            var tasks = new List<Task<JToken>>();
            var collectionValues = new List<JToken>();

            // Loop through each chapter and page to get snapshot of each visualization
            foreach (var chapter in dossierHierarchy.Chapters)
            {
                foreach (var page in chapter.Pages)
                {
                    foreach (var visualization in page.Visualizations)
                    {
                        // Requests are keyed by chapter and visualization, not page. They are
                        // started without awaiting, so all visualizations of one chapter run at
                        // the same time.
                        var task = _liveDossierService.GetDossierVisualization(env, project, dossierId, dossierInstance.Id, chapter.Key, visualization.Key, cancelToken: cancellationToken);

                        tasks.Add(task);
                    }
                }

                // Chapters run one after another. For example, a chapter whose pages hold 3 and 1
                // visualizations issues 4 concurrent requests, and the next chapter starts only
                // when all 4 finish. WhenAll returns results in start order, so the list follows
                // hierarchy order.
                var jTokens = await Task.WhenAll(tasks);

                // Clearing keeps the next chapter's WhenAll from awaiting this chapter's tasks and
                // appending their results a second time.
                tasks.Clear();

                collectionValues.AddRange(jTokens);
            }

            return collectionValues;
        }

        private async Task UploadPADossierData(string jsonSerializedContent, CancellationToken cancellationToken)
        {
            var genericUploadUrl = _settings.SendDiagnosticsUrl;

            // This call sends an empty body. Its JSON reply must carry a url field naming where
            // the content is put.
            var response = await _remoteDiagnosticsService.PostAsync<JToken>(genericUploadUrl, string.Empty, cancellationToken);
            var specialUploadUrl = response.SelectToken("url").ToString();

            await _remoteDiagnosticsService.PutAsync<RestStatusResponse>(specialUploadUrl, jsonSerializedContent);
        }
    }
}
