/*
 * Forwards data import requests to the server according to a task type parsed from a string id.
 * SendTask checks its arguments and then dispatches to one of three handlers. The file import
 * handler posts form fields with one decoded binary part, the web task handler posts form fields
 * tagged for a JSON response, and the quota handler issues a GET with the environment owner's id
 * and the project id. Every handler returns the Data string of the server's JsonDataDTO reply.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Enums;
using Workstation.Utils;
using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Services.Operations
{
    public class LiveDataImportAdaptService : ILiveDataImportAdaptService
    {
        private static ILog _logger;
        private IRestService _restService;
        private IEnvironmentService _environmentService;
        public LiveDataImportAdaptService(IRestService restService, IEnvironmentService environmentService)
        {
            this._restService = restService;
            this._environmentService = environmentService;
            // The logger is static but assigned in the constructor, so each new instance replaces
            // the shared value.
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        public DataImportTasks GetManipulationType(string taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                throw new ArgumentNullException("taskId");
            }

            DataImportTasks task;
            // The parse ignores case, so "importfile" matches ImportFile. Enum.TryParse also
            // accepts numeric strings, even ones naming no defined member, and SendTask rejects
            // such values in its default branch.
            if (!Enum.TryParse(taskId, true, out task))
            {
                _logger.Debug(m => m("Try to parse the task id '{0}' but failed. Treat as the default web task.", taskId));
                //Default use WebTask
                return DataImportTasks.WebTask;
            }
            return task;
        }

        public async Task<string> SendTask(DataImportTasks taskType, EnvironmentDTO env, ProjectDTO project, JsonDataDTO<Dictionary<string, string>> requestDTO)
        {
            if (env == null)
            {
                throw new ArgumentNullException("env");
            }

            if (project == null)
            {
                throw new ArgumentNullException("project");
            }

            if (requestDTO == null)
            {
                throw new ArgumentNullException("requestDTO");
            }
            // Only ImportFile and WebTask use requestDTO.Instance. The quota task needs only the
            // environment and project, but a null requestDTO is still rejected above.
            switch (taskType)
            {
                case DataImportTasks.ImportFile:
                    return await ImportFile(env, project, requestDTO.Instance);
                case DataImportTasks.WebTask:
                    return await ForwardWebTask(env, project, requestDTO.Instance);
                case DataImportTasks.GetCubeQuotaOfUser:
                    return await CubeQuotaTask(env, project);
                default:
                    throw new ArgumentOutOfRangeException("taskType");
            }
        }

        private async Task<string> CubeQuotaTask(EnvironmentDTO env, ProjectDTO project)
        {
            // The environment is looked up again by id because only the service's RestEnvironment
            // carries the Owner. A null owner id is read as a disconnected environment.
            var envObj = await _environmentService.GetEnvironment(env.Id.ToString()) as RestEnvironment;
            if (envObj?.Owner?.Id == null)
            {
                throw new InvalidOperationException("The specify environment is disconnected. Please connect it and try this again!");
            }

            // The owner id and project id are passed as arguments for the quota URI. There is no
            // cancellation token, and no query parameters are sent.
            var result = await _restService.GetAsync<JsonDataDTO>(env, AdminRestServicesURI.GetUserQuota, null, default(System.Threading.CancellationToken), envObj.Owner.Id, project.Id);
            return result.Data;
        }

        private async Task<string> ImportFile(EnvironmentDTO env, ProjectDTO project, Dictionary<string, string> formParameters)
        {
            // A null or empty dictionary is rejected before the file field is inspected.
            if (formParameters.IsEmpty())
            {
                throw new ArgumentNullException("formParameters");
            }

            Dictionary<string, byte[]> multipartFormParameters = new Dictionary<string, byte[]>();
            if (formParameters.ContainsKey("myFile"))
            {
                // The "myFile" entry is base64 text decoded into the binary form part.
                // Convert.FromBase64String throws FormatException on malformed input.
                multipartFormParameters.Add("myFile", Convert.FromBase64String(formParameters["myFile"]));
                // Removing the key mutates the caller's dictionary, so the file content is not
                // also sent as a text field.
                formParameters.Remove("myFile");
            }

            var result = await _restService.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, project, null, formParameters, multipartFormParameters);
            return result.Data;
        }

        private async Task<string> ForwardWebTask(EnvironmentDTO env, ProjectDTO project, Dictionary<string, string> formParameters)
        {
            // Both keys are overwritten, not added, so any caller-supplied values are replaced.
            // The caller's dictionary is changed as well.
            formParameters["taskEnv"] = "xhr";
            formParameters["taskContentType"] = "json";

            // No binary parts are passed here, so only the text fields go in the multipart body.
            var result = await _restService.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, project, null, formParameters);
            return result.Data;
        }
    }
}
