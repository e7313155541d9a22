/*
 * Contract for working with a live dossier on a server environment, where every call is scoped by
 * an environment DTO and, for all but ForwardWebTask, a project DTO. An instance comes from
 * executing or creating a dossier. Its DossierInstanceDTO or its instance id is then passed to
 * later calls that fetch its definition, data and visualizations, forward manipulations and prompt
 * answers, save it, export it and delete it. Results come back as DossierInstanceDTO, JsonDataDTO,
 * a raw JToken, a BinaryInfoDTO or a string.
 */
namespace Workstation.Model.Services
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using DTO;
    using DTO.Rest;
    using DTO.Rest.LiveDossier;
    using Newtonsoft.Json.Linq;
    public interface ILiveDossierService
    {
        /// <summary>
        /// isPauseMode defaults to false; GetDossierData and GetPromptResponse take the same flag.
        /// </summary>
        Task<DossierInstanceDTO> ExecuteDossier(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO dossierDTO, bool isPauseMode = false);

        /// <summary>
        /// Unlike ExecuteDossier, the caller supplies the request body as a string.
        /// </summary>
        Task<DossierInstanceDTO> ExecuteLinkDossier(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO dossierDTO, string requestBody);

        /// <summary>
        /// Takes a sequence of object DTOs to base the new dossier on, so more than one source
        /// object can be given.
        /// </summary>
        Task<DossierInstanceDTO> CreateNewDossier(EnvironmentDTO env, ProjectDTO project, IEnumerable<EVRELORObjectDTO> basedOnDTOs);

        Task<JsonDataDTO<DossierInstanceDTO>> GetDossierDefinition(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId);

        /// <summary>
        /// Needs only the dossier id, not an instance id, and accepts an optional cancellation
        /// token.
        /// </summary>
        Task<DossierHierarchyDTO> GetDossierHierarchy(EnvironmentDTO env, ProjectDTO project, string dossierId, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// chapterKey and visualizationKey select the visualization within the instance; offset and
        /// limit are strings that default to null when the caller leaves them out.
        /// </summary>
        Task<JToken> GetDossierVisualization(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId, string chapterKey, string visualizationKey, string offset = null, string limit = null, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Takes the whole instance DTO and returns a REST status instead of a payload.
        /// </summary>
        Task<Rest.RestStatusResponse> DeleteInstance(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO instance);

        /// <summary>
        /// The three key arrays and isPauseMode are optional, so a caller can omit any of them.
        /// </summary>
        Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(EnvironmentDTO env,
                                                             ProjectDTO project,
                                                             string dossierId,
                                                             string dossierInstanceId,
                                                             string[] nodesKeys = null,
                                                             string[] selectorKeys = null,
                                                             string[] partialUpdateNodes = null,
                                                             bool isPauseMode = false);

        /// <summary>
        /// The dossier is passed as an object DTO while the instance is passed only by its id;
        /// parentFolderId names the target folder.
        /// </summary>
        Task<DossierInstanceDTO> SaveDossierData(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO dossierDTO, string dossierInstanceId, string parentFolderId);

        /// <summary>
        /// promptOption defaults to PromptOption.ShowPromptAndDiscardCurrentAnswers when the caller
        /// does not choose one.
        /// </summary>
        Task<DossierInstanceDTO> SaveAsAnotherDossier(EnvironmentDTO env,
                                                      ProjectDTO project,
                                                      string dossierId,
                                                      string dossierInstanceId,
                                                      string parentFolderId,
                                                      string newName,
                                                      string description,
                                                      Model.Enums.PromptOption promptOption = Enums.PromptOption.ShowPromptAndDiscardCurrentAnswers);

        Task<JsonDataDTO> RefreshInstance(EnvironmentDTO envDTO, ProjectDTO projectDTO, string id, DossierInstanceDTO dossierInstance);

        /// <summary>
        /// The manipulation is sent as JSON that the caller has already serialized, and the reply
        /// is typed as a DossierInstanceDTO payload.
        /// </summary>
        Task<JsonDataDTO<DossierInstanceDTO>> ForwardLiveManipulation(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, string jsonSerializedContent);

        Task<JsonDataDTO> ApplyPromptAnswer(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, string jsonSerializedContent);

        Task<JsonDataDTO<DossierInstanceDTO>> GetPromptResponse(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, bool isPauseMode = false);

        Task<DossierInstanceDTO> TriggerReprompt(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance);

        /// <summary>
        /// binaryParameters defaults to null, so a web task can be sent with string action
        /// parameters alone.
        /// </summary>
        Task<JsonDataDTO> ForwardWebTask(EnvironmentDTO env, ProjectDTO project, Dictionary<string, string> actionParameters, Dictionary<string, string> binaryParameters = null);

        Task<JsonDataDTO> GetEmbeddedImage(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierInstanceId, string imageObjectId);

        /// <summary>
        /// The PDF export returns a BinaryInfoDTO while the CSV export below returns a string, even
        /// though both take the same arguments.
        /// </summary>
        Task<BinaryInfoDTO> GetPdfBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, string dossierInstanceId, string viNodeKey, string jsonSerializedContent);

        Task<string> GetCSVBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, string dossierInstanceId, string viNodeKey, string jsonSerializedContent);

    }
}
