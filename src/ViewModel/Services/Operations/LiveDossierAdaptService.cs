/*
 * Adapts REST-layer objects such as RestDossier, RestProject and RestObject into the environment
 * and project DTOs that the live dossier service and the API actions take, and forwards each
 * request to them. Most public methods first check their inputs, mostly through
 * EnsureRestObjectValidation, and then read EnvironmentDTO and ProjectDTO from the object's
 * project. ApplyManipulation dispatches on a DossierManipulationTasks value to private handlers.
 * Each handler returns a ManipulationResult that pairs a dossier instance with the response data.
 * GetManipulationType derives that value from a task id string or from the request body. The only
 * state held is the two injected services and a static logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.Rest.LiveDossier;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.ViewModel.Extensions;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.Operations
{
    public class LiveDossierAdaptService : ILiveDossierAdaptService
    {
        private static ILog _logger;

        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly ILiveDossierService _liveDossierService;

        public LiveDossierAdaptService(IAPIDataServiceActions apiServiceActions, ILiveDossierService liveDossierService)
        {
            // The logger is named after the runtime type, so a subclass logs under its own name
            // rather than this class's.
            _logger = LogManager.GetLogger(GetType().FullName);
            _apiServiceActions = apiServiceActions;
            _liveDossierService = liveDossierService;
        }

        /// <summary>
        /// Only DossierEditorStatus.Pause turns on the service's pause flag. Closed, the default,
        /// and every other status pass false.
        /// </summary>
        public async Task<DossierInstanceDTO> ExecuteDossier(RestDossier restObject, DossierEditorStatus dossierEditorStatus = DossierEditorStatus.Closed)
        {      
            // Ensure entity values are not null
            EnsureRestObjectValidation(restObject);

            var project = restObject.Project;
            var projectDTO = project.ProjectDTO;
            var envDTO = project.EnvironmentDTO;

            return await _liveDossierService.ExecuteDossier(envDTO, projectDTO, restObject.EVRELORObjectDTO, dossierEditorStatus == DossierEditorStatus.Pause);
        }

        public async Task<DossierInstanceDTO> ExecuteLinkDossier(RestDossier restObject, string requestBody = null)
        {
            // Ensure entity values are not null.
            EnsureRestObjectValidation(restObject);

            var project = restObject.Project;
            var projectDTO = project.ProjectDTO;
            var envDTO = project.EnvironmentDTO;

            return await _liveDossierService.ExecuteLinkDossier(envDTO, projectDTO, restObject.EVRELORObjectDTO, requestBody);
        }

        /// <summary>
        /// Unlike the RestObject-based methods, this one checks only that the project is not null
        /// and that the list is not empty; it does not run EnsureRestObjectValidation. An empty
        /// basedOnObjects raises ArgumentNullException rather than ArgumentException.
        /// </summary>
        public async Task<DossierInstanceDTO> CreateLiveDossier(RestProject restProject, IEnumerable<RestObject> basedOnObjects)
        {
            // Ensure entity values are not null
            if (restProject == null) throw new ArgumentNullException(nameof(restProject));
            if (basedOnObjects.IsEmpty()) throw new ArgumentNullException(nameof(basedOnObjects));

            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;

            // Select maps each RestObject to its EVRELORObjectDTO, so the service receives the
            // DTOs in the order given.
            return await _liveDossierService.CreateNewDossier(envDTO, projectDTO, basedOnObjects.Select(r => r.EVRELORObjectDTO));
        }

        public async Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(RestDossier restObject, string dossierInstanceId, bool isPauseMode = false)
        {
            // Ensure values are not null
            EnsureRestObjectValidation(restObject);

            var restProject = restObject.Project;

            // Delegates to the RestProject overload, with the validated restObject.Id as the
            // dossier id.
            return await GetDossierData(restProject, restObject.Id, dossierInstanceId, isPauseMode);
        }

        /// <summary>
        /// Both ids must be non-empty. The project is checked only for null, not for its ProjectDTO
        /// or EnvironmentDTO.
        /// </summary>
        public async Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(RestProject restProject, string dossierId, string dossierInstanceId, bool isPauseMode = false)
        {
              // Ensure values are not null
            if (restProject == null) throw new ArgumentNullException(nameof(restProject));
            if (dossierId.IsNullOrEmpty()) throw new ArgumentNullException(nameof(dossierId));
            if (dossierInstanceId.IsNullOrEmpty()) throw new ArgumentNullException(nameof(dossierInstanceId));

            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;

            return await _liveDossierService.GetDossierData(envDTO, projectDTO, dossierId, dossierInstanceId, isPauseMode: isPauseMode);
        }

        public async Task<IWorkstationObject> SaveDossierData(RestDossier restObject, string dossierInstanceId)
        {
            // Ensure entity values are not null
            EnsureRestObjectValidation(restObject);

            var restProject = restObject.Project;
            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;
            // The parent is looked up before the save because its Id is passed to SaveDossierData
            // as the save location.
            var parentDTO = await restObject.GetParentDTO(_apiServiceActions);
            await _liveDossierService.SaveDossierData(envDTO, projectDTO, restObject.EVRELORObjectDTO, dossierInstanceId, parentDTO.Id);
            // After the save, the object's metadata is reloaded from the server and replaces
            // EVRELORObjectDTO, so the returned object reflects the saved state.
            var dossierExtensionInformation =
                await
                    _apiServiceActions.GetExtraInformation<EVRELORObjectDTO>(envDTO, projectDTO, restObject.EVRELORObjectDTO);
            restObject.EVRELORObjectDTO = dossierExtensionInformation.Instance;
            return restObject;
        }

        /// <summary>
        /// The copy takes its name and parent from newDossier but its description from the source
        /// restObject. Only restObject is validated here.
        /// </summary>
        public async Task<DossierInstanceDTO> SaveDossierDataAs(RestDossier restObject, string dossierInstanceId, RestDossier newDossier, PromptOption promptOption = PromptOption.ShowPromptAndDiscardCurrentAnswers)
        {
            // Ensure entity values are not null
            EnsureRestObjectValidation(restObject);

            var restProject = restObject.Project;
            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;

            var parentSearchDTO = newDossier.ParentDataObject;
            var parentId = parentSearchDTO.Id;
            var name = newDossier.Name;
            var description = restObject.Description;

            var newDossierInstance = await _liveDossierService.SaveAsAnotherDossier(envDTO, projectDTO, restObject.Id, dossierInstanceId, parentId, name, description, promptOption);
            // Metadata for the new object is fetched by the new instance's Id, using the source
            // object's Type. It is written into newDossier, while the method returns the service's
            // DossierInstanceDTO.
            var extensionData = await _apiServiceActions.GetExtraInformation<EVRELORObjectDTO>(envDTO, projectDTO, newDossierInstance.Id, (int)restObject.EVRELORObjectDTO.Type);
            newDossier.EVRELORObjectDTO = extensionData.Instance;
            return newDossierInstance;
        }

        public async Task<ManipulationResult> ApplyManipulation(RestDossier restObject, DossierInstanceDTO dossierInstance, JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO, DossierManipulationTasks manipulationType)
        {
             // Ensure entity values are not null
            EnsureRestObjectValidation(restObject);

            var restProject = restObject.Project;
            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;

            // Each case hands off to a private handler. ACKPrompt is the only one that completes
            // synchronously. WebTask passes no binary tags, while ImportImage goes through the
            // same web task path with "imageData" split out.
            switch (manipulationType)
            {
                case DossierManipulationTasks.DocRefresh:
                    return await RefreshDossierInstance(envDTO, projectDTO, restObject.Id, dossierInstance);

                case DossierManipulationTasks.LiveManipulation:
                    return await ApplyLiveManipulation(envDTO, projectDTO, restObject.Id, dossierInstance, manipulationDTO);

                case DossierManipulationTasks.ApplyPrompts:
                    return await ApplyPrompt(envDTO, projectDTO, dossierInstance, manipulationDTO);

                case DossierManipulationTasks.RePrompt:
                    return await TriggerRePrompt(envDTO, projectDTO, dossierInstance, manipulationDTO);

                case DossierManipulationTasks.ACKPrompt:
                    return ProcessAckOfPrompt(envDTO, projectDTO, dossierInstance, manipulationDTO?.Instance);

                case DossierManipulationTasks.WebTask:
                    return await ForwardWebTask(envDTO, projectDTO, restObject.Id, dossierInstance, manipulationDTO?.Instance, null);

                case DossierManipulationTasks.GetRWEmbeddedImage:
                    return await GetEmbeddedImage(envDTO, projectDTO, restObject.Id, dossierInstance, manipulationDTO?.Instance);

                case DossierManipulationTasks.ImportImage:
                    return await ImportImage(envDTO, projectDTO, restObject.Id, dossierInstance, manipulationDTO?.Instance);

                default:
                    // Any value without a case, including one cast from an undefined integer, ends
                    // here. The exception message is the literal text "manipulationType".
                    throw new ArgumentException(nameof(manipulationType));
            }
        }

        public async Task<string> GetBinary(RestObject restObject, string instanceId)
        {
            // Ensure entity values are not null
            EnsureRestObjectValidation(restObject);

            if (instanceId.IsNullOrEmpty()) throw new ArgumentNullException(nameof(instanceId));

            var project = restObject.Project;
            var projectDTO = project.ProjectDTO;
            var envDTO = project.EnvironmentDTO;

            // The dashboard binary is fetched by the object's Id alone, and the raw string is
            // returned as is.
            var dashboardRaw = await _apiServiceActions.GetDashboardBinary(envDTO, projectDTO, restObject.Id);

            return dashboardRaw;
        }

        public async Task<string> GetPdfBinary(RestDossier restObject, string instanceId, string nodeKey, string jsonSerializedContent)
        {
            // Ensures rest object is properly configured.
            EnsureRestObjectValidation(restObject);

            if (instanceId.IsNullOrEmpty()) throw new ArgumentNullException(nameof(instanceId));

            var project = restObject.Project;
            var projectDTO = project.ProjectDTO;
            var envDTO = project.EnvironmentDTO;

            var binaryInfo = await _liveDossierService.GetPdfBinary(envDTO, projectDTO, restObject.Id, instanceId, nodeKey, jsonSerializedContent);

            // Only the BinaryData string of the returned info is passed back to the caller.
            return binaryInfo.BinaryData;
        }

        public async Task<string> GetCSVBinary(RestDossier restObject, string instanceId, string nodeKey, string jsonSerializedContent)
        {
            // Ensures rest object is properly configured.
            EnsureRestObjectValidation(restObject);

            if (instanceId.IsNullOrEmpty()) throw new ArgumentNullException(nameof(instanceId));

            var project = restObject.Project;
            var projectDTO = project.ProjectDTO;
            var envDTO = project.EnvironmentDTO;

            var csvRaw = await _liveDossierService.GetCSVBinary(envDTO, projectDTO, restObject.Id, instanceId, nodeKey, jsonSerializedContent);

            return csvRaw;
        }

        /// <summary>
        /// Checks run in this order: the object itself, Project.ProjectDTO,
        /// Project.Environment.EnvironmentDTO, then Id. The first failure is logged with the
        /// object's name and then thrown, so a null project never reaches the environment check.
        /// </summary>
        private void EnsureRestObjectValidation(RestObject restObject)
        {
            if (restObject == null) throw new ArgumentNullException(nameof(restObject));

            var projectDTO = restObject.Project?.ProjectDTO;

            if (projectDTO == null)
            {
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null project.");
                throw new ArgumentNullException("projectDTO", "Ensure failed because the project property of rest object isn't valid rest project.");
            }

            var envDTO = restObject.Project.Environment?.EnvironmentDTO;

            if (envDTO == null)
            {
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null env.");
                throw new ArgumentNullException("Ensure failed because the environment property of rest object isn't valid rest environment.");
            }

            if (string.IsNullOrEmpty(restObject.Id))
            {
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null id.");
                throw new ArgumentException("Ensure failed because the id property of rest object is invalid.", "id");
            }
        }

        /// <summary>
        /// Rejects both a missing wrapper and a wrapper whose Instance is null, and reports the
        /// same parameter name in both cases.
        /// </summary>
        private void EnsureRequestDTOValidation(JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO)
        {
            if (manipulationDTO == null) throw new ArgumentNullException(nameof(manipulationDTO));
            if (manipulationDTO.Instance == null) throw new ArgumentNullException(nameof(manipulationDTO));
        }

        private void EnsureRequestDTOValidation(ManipulationRequestBodyDTO manipulationRequestDTO)
        {
            ThrowIfNull(manipulationRequestDTO, nameof(manipulationRequestDTO));
        }

        /// <summary>
        /// The instance is refreshed before its data is read, so the data returned reflects the
        /// refresh. The same data object serves as both TargetDossier and ResultData.
        /// </summary>
        private async Task<ManipulationResult> RefreshDossierInstance(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance)
        {
            await _liveDossierService.RefreshInstance(envDTO, projectDTO, dossierId, dossierInstance);

            var dossierData = await _liveDossierService.GetDossierData(envDTO, projectDTO, dossierId, dossierInstance.Id);

            return new ManipulationResult { TargetDossier = dossierData.Instance, ResultData = dossierData };
        }

        private async Task<ManipulationResult> ApplyLiveManipulation(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance, JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationDTO);

            // Only manipulationDTO.Data, the serialized body, is forwarded. The result keeps the
            // caller's dossierInstance as its target.
            var liveDossier = await _liveDossierService.ForwardLiveManipulation(envDTO, projectDTO, dossierInstance, manipulationDTO.Data);

            return new ManipulationResult { TargetDossier = dossierInstance, ResultData = liveDossier };
        }

        private void ThrowIfNull(object testObject, string objectName)
        {
            if (testObject == null)
                throw new ArgumentNullException(objectName);
        }

        private async Task<ManipulationResult> ApplyPrompt(EnvironmentDTO envDTO, ProjectDTO projectDTO, DossierInstanceDTO dossierInstance, JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationDTO);

            // Only the first action is used. A null or empty Actions list leaves
            // promptAnswerAction null, which the next check turns into ArgumentNullException.
            var promptAnswerAction = manipulationDTO.Instance.Actions?.FirstOrDefault();

            ThrowIfNull(promptAnswerAction, "promptAnswerAction");

            // The prompt answer is applied to the instance id named in the action (NewInstanceId).
            // It keeps the original ObjectId, so both service calls address the same dossier
            // object under the new instance.
            var instance = new DossierInstanceDTO
            {
                Id = promptAnswerAction.NewInstanceId,
                ObjectId = dossierInstance.ObjectId
            };

            await _liveDossierService.ApplyPromptAnswer(envDTO, projectDTO, instance, promptAnswerAction.Data);
            var dossierData = await _liveDossierService.GetPromptResponse(envDTO, projectDTO, instance, promptAnswerAction.IsPauseMode);

            // TargetDossier stays the caller's original instance, not the one built from
            // NewInstanceId.
            return new ManipulationResult { TargetDossier = dossierInstance, ResultData = dossierData };
        }

        private async Task<ManipulationResult> TriggerRePrompt(EnvironmentDTO envDTO, ProjectDTO projectDTO, DossierInstanceDTO dossierInstance, JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationDTO);

            // The action is read only for its IsPauseMode flag; its data is not sent with the
            // reprompt.
            var promptAnswerAction = manipulationDTO.Instance.Actions?.FirstOrDefault();

            ThrowIfNull(promptAnswerAction, "promptAnswerAction");

            var newDossierInstance = await _liveDossierService.TriggerReprompt(envDTO, projectDTO, dossierInstance);

            // The instance returned by TriggerReprompt is given the original ObjectId before it is
            // used to request the prompt response.
            newDossierInstance.ObjectId = dossierInstance.ObjectId;

            var dossierData = await _liveDossierService.GetPromptResponse(envDTO, projectDTO, newDossierInstance, promptAnswerAction.IsPauseMode);
            return new ManipulationResult { TargetDossier = dossierInstance, ResultData = dossierData };
        }

        private ManipulationResult ProcessAckOfPrompt(EnvironmentDTO envDTO, ProjectDTO projectDTO, DossierInstanceDTO dossierInstance, ManipulationRequestBodyDTO manipulationDTO)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationDTO);

            var promptAck = manipulationDTO.Actions?.FirstOrDefault();
            ThrowIfNull(promptAck, "Actions");

            // ActionParameters is searched by key. A missing key yields a default KeyValuePair
            // whose Value is null, which the ThrowIfNull calls below report as "toDel" or
            // "toKeep". For example, parameters {"toKeep":"B"} with no "toDel" throw
            // ArgumentNullException("toDel").
            var toDelete = promptAck.ActionParameters.FirstOrDefault(p => p.Key == "toDel").Value;
            var toKeep = promptAck.ActionParameters.FirstOrDefault(p => p.Key == "toKeep").Value;

            ThrowIfNull(toDelete, "toDel");
            ThrowIfNull(toKeep, "toKeep");

            // The caller's instance object is changed in place to carry the kept id. For example,
            // with toDel "A" and toKeep "B", the result targets instance "B" and carries empty
            // JSON data "{}".
            dossierInstance.Id = toKeep;
            var result = new ManipulationResult
            {
                TargetDossier = dossierInstance,
                ResultData = new JsonDataDTO { Data = "{}" }
            };

            var instance = new DossierInstanceDTO
            {
                ObjectId = dossierInstance.ObjectId,
                Id = toDelete
            };

            // Deleting the discarded instance runs without being awaited, so the result is
            // returned before the delete finishes, and any error from the delete does not reach
            // this method's caller.
            _liveDossierService.DeleteInstance(envDTO, projectDTO, instance).RunAsyncNoAwait();

            return result;
        }

        private async Task<ManipulationResult> GetEmbeddedImage(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance, ManipulationRequestBodyDTO manipulationRequestDTO)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationRequestDTO);

            var parameters = manipulationRequestDTO.Actions?.FirstOrDefault()?.ActionParameters;

            // The first action must carry an "oid" parameter. Missing actions, missing parameters
            // and a missing key all raise the same ArgumentException.
            if (parameters.IsEmpty() || !parameters.ContainsKey("oid"))
            {
                throw new ArgumentException("Image Object Not Found!", "oid");
            }

            // A null dossierInstance also fails here, since its null ObjectId never equals the
            // non-empty dossierId checked earlier by EnsureRestObjectValidation.
            if (dossierInstance?.ObjectId != dossierId)
                throw new ArgumentException("The passed dossier id, does not match the one on the provided object", nameof(dossierId));

            var objectId = parameters["oid"];

            var img = await _liveDossierService.GetEmbeddedImage(envDTO, projectDTO, dossierInstance.Id, objectId);

            // The image's base64 text is wrapped in a JSON object holding a PNG data URI. For
            // example, "abc" becomes {"imageData":"data:image/png;base64,abc"}.
            img.Data = $"{{\"imageData\":\"data:image/png;base64,{img.Data}\"}}";

            return new ManipulationResult { TargetDossier = dossierInstance, ResultData = img };
        }

        private async Task<ManipulationResult> ImportImage(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance, ManipulationRequestBodyDTO manipulationRequestDTO)
        {
            // The "imageData" parameter is sent through the web task as binary content instead of
            // as an ordinary parameter.
            var mResult = await ForwardWebTask(envDTO, projectDTO, dossierId, dossierInstance, manipulationRequestDTO, new List<string> { "imageData" });
            if (string.IsNullOrEmpty(mResult.ResultData.Data))
            {
                // When the web task returns no data, the caller receives {"status":"200"} in place
                // of an empty string.
                mResult.ResultData.Data = JsonConvert.SerializeObject(new { status = "200" });
            }
            return mResult;
        }


        private async Task<ManipulationResult> ForwardWebTask(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance, ManipulationRequestBodyDTO manipulationRequestDTO, List<string> binaryTags = null)
        {
            // Ensure manipulationDTO is valid
            EnsureRequestDTOValidation(manipulationRequestDTO);

            // Only the first action's parameters are sent. Unlike the other handlers, Actions is
            // not null-checked before FirstOrDefault is called.
            var parameters = manipulationRequestDTO.Actions.FirstOrDefault()?.ActionParameters;

            if (parameters.IsEmpty())
            {
                throw new ArgumentException("Task action can't be empty", nameof(parameters));
            }

            Dictionary<string, string> binaryParameters = null;

            // When binary tags are given, each tag present in the parameters is copied into
            // binaryParameters. The tags are then passed to RemoveAllSync on the same parameters
            // dictionary before the copy below is built. Tags not present are skipped, so
            // binaryParameters can end up empty but not null.
            if (binaryTags != null)
            {
                binaryParameters = new Dictionary<string, string>();
                binaryTags.ForEach(bTag =>
                {
                    if (parameters.ContainsKey(bTag))
                        binaryParameters.Add(bTag, parameters[bTag]);
                });

                parameters.RemoveAllSync(binaryTags);
            }

            // The request's parameters are copied into a new dictionary, so the two keys added
            // here do not enter the request's own dictionary. Assigning through the indexer
            // overwrites any taskEnv or taskContentType the request already carried.
            var p = new Dictionary<string, string>(parameters)
            {
                ["taskEnv"] = "xhr",
                ["taskContentType"] = "json"
            };

            var wTaskResult = await _liveDossierService.ForwardWebTask(envDTO, projectDTO, p, binaryParameters);

            return new ManipulationResult { ResultData = wTaskResult, TargetDossier = dossierInstance };
        }

        /// <summary>
        /// Returns true for every request body; the body's content is not inspected.
        /// </summary>
        public bool IsManipulationAcceptable(ManipulationRequestBodyDTO manipulationDTO)
        {
            return true;
        }

        /// <summary>
        /// Returns true for every task id; the id's content is not inspected.
        /// </summary>
        public bool IsManipulationAcceptable(string taskId)
        {
            return true;
        }

        /// <summary>
        /// Resolution is tried in three steps. An exact enum name matches ignoring case, for
        /// example "applyprompts" gives ApplyPrompts. A numeric string also parses, as
        /// Enum.TryParse allows. Otherwise the first enum name, in the order Enum.GetValues returns
        /// them, that appears inside the lowercased id wins, so "doc_ApplyPrompts_x" also gives
        /// ApplyPrompts.
        /// </summary>
        private bool TryParseManipulationType(string taskId, out DossierManipulationTasks manipulationType)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                // An empty id reports failure with LiveManipulation as its out value.
                manipulationType = DossierManipulationTasks.LiveManipulation;
                return false;
            }

            if (Enum.TryParse(taskId, true, out manipulationType))
            {
                return true;
            }

            var normalized = taskId.ToLower();

            foreach (DossierManipulationTasks value in Enum.GetValues(typeof(DossierManipulationTasks)))
            {
                if (normalized.Contains(value.ToString().ToLower()))
                {
                    manipulationType = value;
                    return true;
                }
            }
            // A non-empty id that matches no name reports failure but still sets WebTask, and
            // GetManipulationType may return that value.
            manipulationType = DossierManipulationTasks.WebTask;
            return false;
        }

        /// <summary>
        /// The taskId argument is tried first, and the body's TaskID only if the first attempt
        /// fails. The second attempt's out value is returned whether or not it succeeds. For
        /// example, taskId "xyz" with a null body gives LiveManipulation, while taskId "xyz" with
        /// body TaskID "abc" gives WebTask.
        /// </summary>
        public DossierManipulationTasks GetManipulationType(string taskId, ManipulationRequestBodyDTO requestBodyDTO)
        {
            // This starting value is always overwritten, because TryParseManipulationType assigns
            // its out parameter on every path.
            DossierManipulationTasks type = DossierManipulationTasks.LiveManipulation;

            if (!TryParseManipulationType(taskId, out type))
            {
                taskId = requestBodyDTO?.TaskID;
                TryParseManipulationType(taskId, out type);
            }

            return type;
        }
    }
}
