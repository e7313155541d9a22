/*
 * Declares asynchronous operations to execute, create, fetch, export, save and manipulate live
 * dossier instances from REST domain objects, plus synchronous checks on manipulation requests.
 * GetManipulationType returns the DossierManipulationTasks type that ApplyManipulation takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO.Rest.LiveDossier;
using Workstation.Model.Enums;
using Workstation.Model.DTO.Rest;
using Workstation_Integration;

namespace Workstation.ViewModel.Services
{
    public interface ILiveDossierAdaptService
    {
        Task<DossierInstanceDTO> ExecuteDossier(RestDossier restObject, DossierEditorStatus dossierEditorStatus = DossierEditorStatus.None);
        /// <summary>
        /// The request body is optional and defaults to null.
        /// </summary>
        Task<DossierInstanceDTO> ExecuteLinkDossier(RestDossier restObject, string requestBody = null);
        Task<DossierInstanceDTO> CreateLiveDossier(RestProject restProject, IEnumerable<RestObject> basedOnObjects);
        /// <summary>
        /// This overload identifies the dossier by a RestDossier, and the next by a project and
        /// dossier id. Both default isPauseMode to false.
        /// </summary>
        Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(RestDossier restObject, string dossierInstanceId, bool isPauseMode = false);
        Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(RestProject restProject, string dossierId, string dossierInstanceId, bool isPauseMode = false);
        Task<string> GetBinary(RestObject restObject, string instanceId);
        /// <summary>
        /// The PDF and CSV exports take a node key and already serialized JSON content, and return
        /// their result as a string.
        /// </summary>
        Task<string> GetPdfBinary(RestDossier restDossier, string instanceId, string nodeKey, string jsonSerializedContent);
        Task<string> GetCSVBinary(RestDossier restDossier, string instanceId, string nodeKey, string jsonSerializedContent);
       
        /// <summary>
        /// Saving in place returns an IWorkstationObject, while SaveDossierDataAs returns an
        /// instance DTO.
        /// </summary>
        Task<IWorkstationObject> SaveDossierData(RestDossier restObject, string dossierInstanceId);
        Task<DossierInstanceDTO> SaveDossierDataAs(RestDossier restObject, string dossierInstanceId, RestDossier newDossier, PromptOption promptOption = PromptOption.ShowPromptAndDiscardCurrentAnswers);

        Task<ManipulationResult> ApplyManipulation(Model.Domain.RestServer.RestDossier restObject, DossierInstanceDTO dossierInstance, JsonDataDTO<ManipulationRequestBodyDTO> manipulationDTO, Model.Enums.DossierManipulationTasks manipulationType);

        /// <summary>
        /// This overload checks acceptability from a whole request body, and the next one from a
        /// task id alone.
        /// </summary>
        bool IsManipulationAcceptable(ManipulationRequestBodyDTO manipulationDTO);

        bool IsManipulationAcceptable(string taskId) ;

        DossierManipulationTasks GetManipulationType(string taskId,
            ManipulationRequestBodyDTO requestBodyDTO);
    }
}
