using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.ACL;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Enums;
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services
{
    /// <summary>
    /// Server operations for objects, datasets, publishing, ACLs, property sets and environment
    /// settings. Most calls are scoped by an environment and, where given, a project. Calls that
    /// take a CancellationToken default it to none.
    /// </summary>
    public interface IAPIDataServiceActions
    {
        /// <summary>
        /// Fetches full details for an object the caller already has as a DTO. The DTO type is kept
        /// in the result.
        /// </summary>
        Task<FullObjectInfo<DTOObject>> GetExtraInformation<DTOObject>(EnvironmentDTO envDTO, ProjectDTO projectDTO, DTOObject objectDTO, CancellationToken cancelToken = default(CancellationToken)) where DTOObject : EVRELORObjectDTO;

        /// <summary>
        /// Overload used when only the id and the numeric type are known. DTOObject is
        /// unconstrained here, unlike the overload above.
        /// </summary>
        Task<FullObjectInfo<DTOObject>> GetExtraInformation<DTOObject>(EnvironmentDTO env, ProjectDTO project, string objectId, int type, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Row-level security filter for one user on one dataset.
        /// </summary>
        Task<DTO.Rest.Dataset.RowLevelSecurityFilterViewDTO> GetSecurityFilterView(EnvironmentDTO env, ProjectDTO project, string datasetId, string userId = null, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Replaces the given user's row-level filter on the dataset with newFilterDTO.
        /// </summary>
        Task UpdateSecurityFilterView(EnvironmentDTO env, ProjectDTO project, string datasetId, string userId, DTO.Rest.Dataset.RowLevelFilterDTO newFilterDTO, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Needs an existing dataset task instance, so call GetDatasetTaskInstance first.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.Dataset.CubeDefinitionDTO>> GetCubeAttributes(EnvironmentDTO env, ProjectDTO project, DTO.Rest.Dataset.DatasetInstanceTaskDTO datasetInstance, CancellationToken cancelToken = default(CancellationToken));

        Task<DTO.Rest.Dataset.DatasetInstanceTaskDTO> GetDatasetTaskInstance(EnvironmentDTO env, ProjectDTO project, string datasetId, CancellationToken cancelToken = default(CancellationToken));

        Task<DTO.Rest.Dataset.DatasetInstanceRestDTO> GetDatasetRestInstance(EnvironmentDTO env, ProjectDTO project, string datasetId, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Paging and search values are passed as strings. Null leaves each one unset.
        /// </summary>
        Task<DTO.Rest.Dataset.AttributeElementsDTO> GetAttributeElements(EnvironmentDTO env, ProjectDTO project, DTO.Rest.Dataset.DatasetInstanceRestDTO cubeInstance, string attributeId, string searchPattern = null, string offset = null, string limit = null, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Like GetAttributeElements, but also takes a filter expression as XML and browse flags.
        /// The result comes back as untyped JSON data.
        /// </summary>
        Task<JsonDataDTO> GetRecursiveAttributeElements(EnvironmentDTO env, ProjectDTO project, DTO.Rest.Dataset.DatasetInstanceRestDTO datasetInstance, string attributeId, string expressionXML, string searchPattern = null, string browseFlags = null, string offset = null, string limit = null, CancellationToken cancelToken = default(CancellationToken));


        /// <summary>
        /// Resolves a well-known folder by its type rather than by id.
        /// </summary>
        Task<FullObjectInfo<DTOObject>> GetFolderInformationByFolderType<DTOObject>(EnvironmentDTO env, ProjectDTO project, FolderType folderType, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Deletes an object from a project
        /// </summary>
        Task<RestStatusResponse> DeleteEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO objectDTO);

        /// <summary>
        /// Copies an object from a folder to another folder without prompting the object save dialog
        /// </summary>
        /// <param name="envDTO">the environment info which the targeted object is stored in</param>
        /// <param name="projectDTO">the project info which the targeted object is stored in</param>
        /// <param name="newLocation">the new location DTO where the object will be copied to</param>
        /// <param name="objectDTO">the object to copy</param>
        /// <returns>the copied object</returns>
        Task<EVRELORObjectDTO> CreateCopyEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, IContainerDTO newLocation, EVRELORObjectDTO objectDTO);

        /// <summary>
        /// Moves an object from a folder to another folder without prompting the object save dialog
        /// </summary>
        /// <param name="envDTO">the environment info which the targeted object is stored in</param>
        /// <param name="projectDTO">the project info which the targeted object is stored in</param>
        /// <param name="newLocation">the new location DTO where the object will be moved to</param>
        /// <param name="objectDTO">the object to move</param>
        /// <returns>the target folder DTO where the target object moves to</returns>
        Task<IContainerDTO> MoveEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, IContainerDTO newLocation, EVRELORObjectDTO objectDTO);

        /// <summary>
        /// Execute API to rename an object by the API request from HTML 5
        /// </summary>
        /// <param name="envDTO">Current environment</param>
        /// <param name="projectDTO">Current project</param>
        /// <param name="targetObject">The target object DTO which is required to renamed</param>
        /// <param name="newName">The new name</param>
        /// <returns>the renamed object DTO</returns>
        Task<EVRELORObjectDTO> RenameEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO targetObject, string newName);

        /// <summary>
        /// Parameters left null are not changed, so only the fields that are supplied get updated.
        /// </summary>
        Task<EVRELORObjectDTO> UpdateEVRELORObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, EVRELORObjectDTO targetObject, string newName = null, string newAbbreviation = null, string newDescription = null, string coverPageUrl = null);

        /// <summary>
        /// Set/unset the certified flag for a EVRELOR object with the given id.
        /// </summary>
        /// <param name="targetObject">the targeted object</param>
        /// <param name="isToBeCertified">booleon value indicates if the targeted object is to be <c>Certified</c></param>
        /// <returns>the updated EVRELOR object</returns>
        Task<EVRELORObjectDTO> CertifyEVRELORObject(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, bool isToBeCertified);

        /// <summary>
        /// Update the access control list for a evrelor object with given acl changes
        /// </summary>
        /// <param name="targetObject">the targeted object which has been given new acl</param>
        /// <param name="originalACLDataObjects">The original access control list DTO</param>
        /// <param name="finalACLDataObjects">The new access control list DTO</param>
        /// <param name="shouldPropagateAclToChildren">boolean value indicates if the API call will overwrite all the children's acl with the new acl</param>
        /// <returns>the EVRELOR object with updated access control list(ACL)</returns>
        Task<FullObjectInfo<EVRELORObjectDTO>> UpdateEVRELORObjectACL(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, IEnumerable<AccessControlListDataObject> originalACLDataObjects, IEnumerable<AccessControlListDataObject> finalACLDataObjects, bool shouldPropagateAclToChildren = false);

        /// <summary>
        /// Delta form of the ACL update. Any of the replace, add or remove lists may be null, and a
        /// null list contributes no change. The propagate flag is required in this overload, while
        /// the overload above defaults it to false.
        /// </summary>
        Task<FullObjectInfo<EVRELORObjectDTO>> UpdateEVRELORObjectACL(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, bool shouldPropagateAclToChildren, IEnumerable<AccessControlListDTO>  aclToReplace = null, IEnumerable<AccessControlListDTO> aclToAdd = null, IEnumerable<AccessControlListDTO> aclToRemove = null);

        /// <summary>
        /// Create a new folder in the target location
        /// </summary>
        Task<FolderDTO> CreateNewFolder(EnvironmentDTO envDTO, ProjectDTO projectDTO, IContainerDTO targetLocation, string folderName, string description);

        /// <summary>
        /// Create a new application in My Applications folder for the logged in user
        /// </summary>
        /// <param name="env">the environement which user logged in</param>
        /// <param name="appName">the application name</param>
        Task<RestStatusResponse> CreateNewApplication(EnvironmentDTO env, string appName, string description = null, bool isAsnycMode = false);

        /// <summary>
        /// The content is returned as a string, which SaveDashboardBinary takes back as base64
        /// content.
        /// </summary>
        Task<string> GetDashboardBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dashboardId, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Accepts several dataset ids in one request.
        /// </summary>
        Task<string> GetDatasetBinary(EnvironmentDTO env, ProjectDTO project, List<string> datasetIds, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Accepts several report ids in one request.
        /// </summary>
        Task<string> GetReportBinary(EnvironmentDTO env, ProjectDTO project, List<string> reportIds, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// binaryContent64 is base64 text, matching the form GetDashboardBinary returns. The result
        /// is the saved object.
        /// </summary>
        Task<EVRELORObjectDTO> SaveDashboardBinary(EnvironmentDTO envDTO, ProjectDTO projectDTO, IContainerDTO locationDTO, string name, string description, string binaryContent64);

        /// <summary>
        /// Returns the stored script text for the given id.
        /// </summary>
        Task<string> GetScriptContent(EnvironmentDTO env, ProjectDTO project, string scriptId, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// The returned string comes from the save call. The description defaults to an empty
        /// string rather than null.
        /// </summary>
        Task<string> SaveScriptContent(EnvironmentDTO env, ProjectDTO project, IContainerDTO location, string name, string scriptContent, ClientObjectType type, string description = "");

        /// <summary>
        /// Returns raw text for the caller to parse.
        /// </summary>
        Task<string> GetPluginVisList(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Returns raw text for the caller to parse.
        /// </summary>
        Task<string> GetColorPaletteList(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Access token scoped to the environment and project.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.OnetierAccessTokenDTO>> GetOnetierAccessToken(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Project information returned as raw data for the caller to interpret.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.DesktopsDataDTO>> GetOnetierProjectInfo(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// options is passed through as an opaque string.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.DesktopsDataDTO>> GetSecurityFilter(EnvironmentDTO env, ProjectDTO project, string options, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Schema data returned as raw data for the caller to interpret.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.DesktopsDataDTO>> GetDFCSchema(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Dataset content is sent as base64-encoded text.
        /// </summary>
        Task<JsonDataDTO<DTO.Rest.DesktopsDataDTO>> ExecuteOnetierDataset(EnvironmentDTO env, ProjectDTO project, string base64EncodedData, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Reads the current publishing state of an object so it can be compared before publishing
        /// or unpublishing.
        /// </summary>
        Task<PublishInfoDTO> GetPublishInformation(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Publishes the object to each recipient in the list.
        /// </summary>
        Task<RestStatusResponse> PublishObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, IEnumerable<IOwner> recipients);

        /// <summary>
        /// Removes the publication of the object.
        /// </summary>
        Task<RestStatusResponse> UnpublishObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId);

        /// <summary>
        /// Removes the publication only from the library of the user with the given id.
        /// </summary>
        Task<RestStatusResponse> UnpublishObjectFromUserLibrary(EnvironmentDTO envDTO, ProjectDTO projectDTO, string objectId, string userId);

        /// <summary>
        /// Returns the dataset definition for the given id.
        /// </summary>
        Task<DatasetDTO> GetDatasetDefinition(EnvironmentDTO envDTO, ProjectDTO projectDTO, string datasetId, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Sends the notification to each user id in the list. isHTML tells the call to treat the
        /// content as HTML instead of plain text; it defaults to true, as the email templates are HTML.
        /// </summary>
        Task<RestStatusResponse> SendEmail(EnvironmentDTO envDTO, List<string> userIds, EmailNotificationType notificationType, string subject, string content, bool isHTML = true, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// offset starts at 0. A limit of -1 is the default and asks for no explicit limit.
        /// </summary>
        Task<PaginationResult<RecommendationDTO>> GetRecommendations(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, int offset = 0, int limit = -1, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Request the vldb property set of the priority list for a given object
        /// </summary>
        /// <param name="objectId">The target object id</param>
        /// <param name="objectType">The object type</param>
        Task<List<DTO.Rest.Vldb.VLDBPropertySetDTO>> GetObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, ObjectType objectType, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Update the vldbproperty set to the priority list of the given object
        /// </summary>
        /// <param name="objectId">The target object id</param>
        /// <param name="objectType">The object type</param>
        /// <param name="updateInfoJson">The vldb information</param>
        Task<RestStatusResponse> UpdateObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, string propertyName, ObjectType objectType, string updateInfoJson, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Delete the vldbproperty set from the priority list of the given object
        /// </summary>
        /// <param name="objectId">The target object id</param>
        /// <param name="objectType">The object type</param>
        Task<RestStatusResponse> DeleteObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, ObjectType objectType, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Request for environment configuration
        /// </summary>
        /// <param name="envDto">Environment information</param>
        /// <param name="cancelToken">Task cancellation token object</param>
        /// <returns>Task which wraps the <see cref="EnvironmentConfigDTO"/></returns>
        Task<EnvironmentConfigDTO> GetEnvironmentConfiguration(EnvironmentDTO envDto, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Update environment configuration
        /// </summary>
        /// <param name="envDto">Environment information</param>
        /// <param name="envConfigDTO">the configuration replacing the current environment configuration</param>
        /// <param name="cancelToken">Task cancellation token object</param>
        /// <returns>Task which wraps the <see cref="RestStatusResponse"/></returns>
        Task<RestStatusResponse> UpdateEnvironmentConfiguration(EnvironmentDTO envDto, EnvironmentConfigDTO envConfigDTO, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Update the property set for a given property set id of the target object id
        /// </summary>
        Task<RestStatusResponse> UpdatePropertySetValues(EnvironmentDTO envDto, string objectId, ObjectType objectType, string propertySetId, List<DTO.Rest.PropertySets.PropertySetValueDTO> updatedValues, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Get the property set for a given property set id of the target object id
        /// </summary>
        Task<List<DTO.Rest.PropertySets.PropertySetValueDTO>> GetPropertySetValues(EnvironmentDTO envDto, string objectId, ObjectType objectType, string propertySetId, int[] propertyIndexes, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Remove the shortcut from the <paramref name="shortcutDto" />'s library
        /// </summary>
        Task<RestStatusResponse> RemoveShortcutFromLibrary(EnvironmentDTO envDto, ProjectDTO projectDto, LibraryShortcutDTO shortcutDto);

        /// <summary>
        /// Request the project engine settings from REST API (?/api/projects/projectId/projectDetails)
        /// </summary>
        /// <param name="envDto">The environment DTO</param>
        /// <param name="projectId">The project id</param>
        /// <param name="cancelToken">The task cancellation token</param>
        /// <returns>a list containing all the project engine property set values</returns>
        Task<List<DTO.Rest.PropertySets.PropertySetValueDTO>> GetProjectEngineSettings(EnvironmentDTO envDto, string projectId, CancellationToken cancelToken = default(CancellationToken));
    }
}
