/*
 * Turns workstation operations on server objects into REST calls made through the injected
 * IRestService. The operations cover copy, move, delete, update, certify, ACL changes, folders,
 * projects, datasets, dashboards, scripts, publishing, email, VLDB and property sets, and
 * environment configuration. Most public methods check their arguments, build query parameters
 * (often the object's type as an integer) and a JSON body from anonymous objects or
 * ExpandoObjects, then await one GetAsync, PostAsync, PutAsync, DeleteAsync or
 * PostMultipartFormAsync call and return the deserialized DTO. Several methods turn
 * WorkstationWebException codes into System.IO exceptions, so callers can handle server objects
 * the way they handle files and folders. ACL updates compare the original and final entries with
 * two lazily created comparers, then pass REPLACE, ADD and REMOVE operations through
 * FillACLParameter; shared private helpers at the end throw argument exceptions with localized
 * messages.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.ACL;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.DTO.Rest.PropertySets;
using Workstation.Model.DTO.Rest.Vldb;
using Workstation.Model.Enums;
using Workstation.Model.Exceptions;
using Workstation.Model.Extensions;
using Workstation.Model.Services.Rest;
using Workstation.Model.Utils;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Services.Rest
{
    /// <summary>
    /// Encapsulates the methods that will retrieve information from the Rest 
    /// API (EVRELORWeb) bassed on API verbs and some basic parameters checking.
    /// </summary>
    public class RestAPIDataServiceActions : IAPIDataServiceActions
    {
        #region Constants

        /// <summary>
        /// Every HTTP request in this class goes through this service; the constructor sets it and
        /// nothing reassigns it.
        /// </summary>
        private IRestService _restService;

        /// <summary>
        /// Supplies the localized texts for many of the argument exceptions; other checks in this
        /// class use literal English messages.
        /// </summary>
        private ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// CreateNewApplication puts this key in the query-parameter collection it passes to
        /// PostAsync, with the bool rendered by ToString as "True" or "False".
        /// </summary>
        private const string ASYNC_HEADER_NAME = "X-EVRELOR-AsyncMode";        

        /// <summary>
        /// GetPublishInformation compares an UNSPECIFIED error's message with this exact text, case
        /// and all; on a match it returns null instead of rethrowing.
        /// </summary>
        private static readonly String SPECIAL_PUBLISH_INFO = "Personal view not found, this object is not currently published";

        /// <summary>
        /// Name of the JSON property read from the script-upload response and written as the
        /// metadata id in UpdateEnvironmentConfiguration.
        /// </summary>
        private const string ID_PROPERTY = "id";

        #endregion Constants

        #region Fields
        /// <summary>
        /// Stays null until the ACLDTOComparer property creates it on the first ACL comparison; the
        /// instance is then reused for the lifetime of this object.
        /// </summary>
        private ACLDTOUniqueComparer _aclDTOComparer;

        /// <summary>
        /// Created lazily by ACLDTOModifyComparer, in the same way as the unique comparer above.
        /// </summary>
        private ACLDTOChangeComparer _aclDTOModifyComparer;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only stores the two services; neither is null-checked here, so a missing service shows
        /// up only when a method first uses it.
        /// </summary>
        public RestAPIDataServiceActions(IRestService restService, ILocalizedConstantsService localizedConstantsService)
        {
            _restService = restService;
            _localizedConstantsService = localizedConstantsService;
        }

        #endregion Constructors

        #region Folder Explorer Actions

        #region Objects

        /// <summary>
        /// Sends the source object's current name with the target folder id, so the copy keeps the
        /// source's name. A null source or a null location both throw ArgumentNullException naming
        /// sourceObjectDTO, and the folder id is checked before the source id. The new object comes
        /// straight from the server response.
        /// </summary>
        public async Task<EVRELORObjectDTO> CreateCopyEVRELORObject(EnvironmentDTO env, ProjectDTO project, IContainerDTO newLocation, EVRELORObjectDTO sourceObjectDTO)
        {
            if (sourceObjectDTO != null && newLocation != null)
            {
                // Runs before the source id check, so a call where both ids are missing reports
                // the folder first.
                if (string.IsNullOrEmpty(newLocation.Id))
                {
                    throw new ArgumentException("The folder id is required", "newLocation");
                }

                if (!String.IsNullOrWhiteSpace(sourceObjectDTO.Id))
                {
                    var content = new
                    {
                        name = sourceObjectDTO.Name,
                        folderId = newLocation.Id
                    };
                    String jsonString = JsonConvert.SerializeObject(content);

                    NameValueCollection queryParams = new NameValueCollection();
                    // The type goes out as the enum's underlying integer, not its name; the other
                    // object calls in this class send it the same way.
                    queryParams.Add("type", ((int)sourceObjectDTO.Type).ToString());

                    // The source id is passed after the body as the trailing path argument for the
                    // CopyObject URI.
                    EVRELORObjectDTO response = await _restService.PostAsync<EVRELORObjectDTO>(AdminRestServicesURI.CopyObject, env, project, queryParams, jsonString, sourceObjectDTO.Id);

                    return response;
                }
                else
                {
                    throw new ArgumentException("The DTO id is required", "sourceObjectDTO");
                }
            }
            else
            {
                throw new ArgumentNullException("sourceObjectDTO", "The DTO cannot be null");
            }
        }

        /// <summary>
        /// Sends a PUT with destinationFolderId in the body. On success it returns the newLocation
        /// instance the caller passed in; nothing from the server response besides its status is
        /// used. Failures come back as DirectoryNotFoundException for bad ids or syntax errors and
        /// IOException for a non-success status; every other WebException is rethrown.
        /// </summary>
        public async Task<IContainerDTO> MoveEVRELORObject(EnvironmentDTO env, ProjectDTO project, IContainerDTO newLocation, EVRELORObjectDTO objectDTO)
        {
            if (objectDTO != null && newLocation != null)
            {
                if (string.IsNullOrEmpty(newLocation.Id))
                {
                    throw new ArgumentException("The folder id is required", "newLocation");
                }

                if (!String.IsNullOrWhiteSpace(objectDTO.Id))
                {
                    var content = new
                    {
                        destinationFolderId = newLocation.Id
                    };
                    String jsonString = JsonConvert.SerializeObject(content);

                    NameValueCollection queryParams = new NameValueCollection();
                    queryParams.Add("type", ((int)objectDTO.Type).ToString());

                    RestStatusResponse response;
                    try
                    {
                        response = await _restService.PutAsync<RestStatusResponse>(AdminRestServicesURI.MoveObject, env, project, queryParams, jsonString, objectDTO.Id);
                    }
                    catch (WorkstationWebException ex)
                    {
                        string badObjectMsg = "Invalid object ID";
                        // A bad id is recognized either by one of two server codes or by the
                        // trimmed message matching "Invalid object ID" exactly. A null message
                        // counts as no match because of the ?? false.
                        if (ex.Code == RestIServerErrorCode.XML_SYNTAX_ERROR || ex.Code == RestIServerErrorCode.INCORRECT_PARAMETERS || (ex.Message?.Trim().Equals(badObjectMsg, StringComparison.InvariantCulture) ?? false))
                        {
                            throw new System.IO.DirectoryNotFoundException("The path specified in sourceFileName or destFileName is invalid", ex);
                        }
                        else
                        {
                            // Any other server error propagates to the caller as the same
                            // WorkstationWebException.
                            throw ex;
                        }
                    }

                    // Any response whose Status is not Success becomes a plain IOException that
                    // names the object id.
                    if (response.Status == RestStatus.Success)
                    {
                        return newLocation;
                    }
                    else
                    {
                        throw new System.IO.IOException(string.Format("Unknown Error while trying to move object {0}", objectDTO.Id));
                    }
                }
                else
                {
                    throw new ArgumentException("The DTO id is required", "objectDTO");
                }
            }
            else
            {
                throw new ArgumentNullException("objectDTO", "The DTO cannot be null");
            }
        }

        /// <summary>
        /// Sends a DELETE with the object's numeric type as a query parameter and returns the
        /// server's status response. Not-found and syntax-error codes are mapped to file and
        /// directory exceptions.
        /// </summary>
        public async Task<RestStatusResponse> DeleteEVRELORObject(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO objectDTO)
        {
            RestStatusResponse response;
            if (objectDTO != null)
            {
                // Count() counts the characters of the string, so any non-empty id passes,
                // including one made only of spaces, which the copy and move checks would reject.
                if (objectDTO.Id.Count() > 0)
                {
                    try
                    {
                        NameValueCollection queryParams = new NameValueCollection();
                        queryParams.Add("type", ((int)objectDTO.Type).ToString());

                        response = await _restService.DeleteAsync<RestStatusResponse>(AdminRestServicesURI.DeleteObject, env, project, queryParams, objectDTO.Id);
                    }
                    catch (WorkstationWebException ex)
                    {
                        // OBJECT_NOT_FOUND becomes FileNotFoundException and XML_SYNTAX_ERROR
                        // becomes DirectoryNotFoundException; every other code is rethrown
                        // unchanged.
                        if (ex.Code == RestIServerErrorCode.OBJECT_NOT_FOUND)
                        {
                            throw new System.IO.FileNotFoundException(String.Format("The object id={0} was not found", objectDTO.Id), ex);
                        }
                        if (ex.Code == RestIServerErrorCode.XML_SYNTAX_ERROR)
                        {
                            throw new System.IO.DirectoryNotFoundException("The path specified in sourceFileName or destFileName is invalid", ex);
                        }
                        throw ex;
                    }
                }
                else
                {
                    throw new ArgumentException("The DTO id is required", "objectDTO");
                }
            }
            else
            {
                throw new ArgumentNullException("objectDTO", "The DTO cannot be null");
            }

            return response;
        }

        /// <summary>
        /// Passes only the new name, so abbreviation, description and icon path are left out of the
        /// request body.
        /// </summary>
        public async Task<EVRELORObjectDTO> RenameEVRELORObject(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, String newName)
        {
            return await UpdateEVRELORObject(env, project, targetObject, newName);
        }

        /// <summary>
        /// Sends a partial update that carries only the fields supplied. The name is included only
        /// when non-empty, while description, abbreviation and iconPath are included whenever they
        /// are not null, so an empty string is sent as an empty value. For example, newName "Sales"
        /// with newDescription "" gives {"name":"Sales","description":""}. A Reserved type is
        /// rejected before anything else.
        /// </summary>
        public async Task<EVRELORObjectDTO> UpdateEVRELORObject(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, string newName = null, string newAbbreviation = null, string newDescription = null, string coverPageUrl = null)
        {
            if (targetObject != null)
            {
                if (targetObject.Type == ObjectType.Reserved)
                {
                    throw new ArgumentException("The Type of the object is required", "Type");
                }

                // The cover URL must parse as an absolute or a relative URI; this check runs
                // before the id check. An empty string skips the check and is still sent below as
                // an empty iconPath.
                if (!string.IsNullOrEmpty(coverPageUrl) && !(coverPageUrl.IsValidUri() || coverPageUrl.IsValidRelativeUri()))
                {
                    throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "coverPageUrl");
                }
                else if (!string.IsNullOrEmpty(targetObject.Id))
                {
                    NameValueCollection queryParams = new NameValueCollection();
                    queryParams.Add("type", ((int)targetObject.Type).ToString());

                    // Using the ExpandoObject as a dictionary lets keys be added one by one, so
                    // absent fields are left out of the JSON rather than written as null.
                    dynamic content = new ExpandoObject();
                    var requestDictionary = (IDictionary<string, object>)content;

                    if (!string.IsNullOrEmpty(newName))
                    {
                        requestDictionary.Add("name", newName);
                    }

                    if (newDescription != null)
                    {
                        requestDictionary.Add("description", newDescription);
                    }

                    if (newAbbreviation != null)
                    {
                        requestDictionary.Add("abbreviation", newAbbreviation);
                    }

                    if (coverPageUrl != null)
                    {
                        requestDictionary.Add("iconPath", coverPageUrl);
                    }

                    string json = JsonConvert.SerializeObject(content);
                    if (json.Length > 0)
                    {
                        return await _restService.PutAsync<EVRELORObjectDTO>(AdminRestServicesURI.UpdateObject, env, project, queryParams, json, targetObject.Id);
                    }
                    else
                    {
                        throw new ArgumentException(String.Format("No Action to perform on the object {0}", targetObject.Id));
                    }

                }
                else
                {
                    throw new ArgumentException("The DTO id is required", "Id");
                }
            }
            else
            {
                throw new ArgumentNullException("targetObject", "The DTO object cannot be null");
            }
        }

        #region ACL Section
        /// <summary>
        /// Lazily creates and caches the comparer that decides whether two ACL entries are the same
        /// entry; used by the Except calls in the ACL diff.
        /// </summary>
        private ACLDTOUniqueComparer ACLDTOComparer
        {
            get
            {
                return _aclDTOComparer ?? (_aclDTOComparer = new ACLDTOUniqueComparer());
            }
        }

        /// <summary>
        /// Lazily creates and caches the comparer used by Intersect to select the final entries
        /// that are sent as REPLACE.
        /// </summary>
        private ACLDTOChangeComparer ACLDTOModifyComparer
        {
            get
            {
                return _aclDTOModifyComparer ?? (_aclDTOModifyComparer = new ACLDTOChangeComparer());
            }
        }
        /// <summary>
        /// Works out which ACL operations turn the original entries into the final ones. When the
        /// originals are null, every final entry is sent as REPLACE; when the finals are null,
        /// every original entry is sent as REMOVE. Otherwise the removals are the originals missing
        /// from the final list under ACLDTOComparer. With propagation on, all final entries are
        /// sent as REPLACE; with it off, new final entries become ADD and the final entries matched
        /// by ACLDTOModifyComparer become REPLACE.
        /// </summary>
        public async Task<FullObjectInfo<EVRELORObjectDTO>> UpdateEVRELORObjectACL(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, IEnumerable<AccessControlListDataObject> originalACLDataObjects, IEnumerable<AccessControlListDataObject> finalACLDataObjects, bool shouldPropagateAclToChildren = false)
        {
            var originalDTOs = originalACLDataObjects?.ToACLDTOs();
            var finalDTOs = finalACLDataObjects?.ToACLDTOs();

            // When both lists are null the call below sends no ACL at all; without propagation the
            // target overload then throws UpdateNoChangeException.
            if (originalDTOs == null)
            {
                return await UpdateEVRELORObjectACL(env, project, targetObject, shouldPropagateAclToChildren, finalDTOs);
            }

            if (finalDTOs == null)
            {
                return await UpdateEVRELORObjectACL(env, project, targetObject, shouldPropagateAclToChildren, null, null, originalDTOs);
            }

            // Except returns distinct elements and runs lazily; it is evaluated only when
            // FillACLParameter enumerates it.
            IEnumerable<AccessControlListDTO> removeList = originalDTOs.Except(finalDTOs, ACLDTOComparer);

            IEnumerable<AccessControlListDTO> addList = null;
            IEnumerable<AccessControlListDTO> replaceList = null;
            if (shouldPropagateAclToChildren)
            {
                replaceList = finalDTOs;
            }
            else
            {
                addList = finalDTOs.Except(originalDTOs, ACLDTOComparer);
                // Intersect yields elements from finalDTOs, so each REPLACE operation carries the
                // final rights and deny flag, not the original ones.
                replaceList = finalDTOs.Intersect(originalDTOs, ACLDTOModifyComparer);
            }

            return await UpdateEVRELORObjectACL(env, project, targetObject, shouldPropagateAclToChildren, replaceList, addList, removeList);
        }

        /// <summary>
        /// Sends an object update whose body holds the "acl" operations and, when requested, the
        /// propagation flag, and returns the server's full object info. env, project and
        /// targetObject must be non-null, the type must not be Reserved and the id must be
        /// non-empty. A request with nothing to send throws UpdateNoChangeException instead of
        /// calling the server.
        /// </summary>
        public async Task<FullObjectInfo<EVRELORObjectDTO>> UpdateEVRELORObjectACL(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, bool shouldPropagateAclToChildren = false, IEnumerable<AccessControlListDTO> aclToReplace = null, IEnumerable<AccessControlListDTO> aclToAdd = null, IEnumerable<AccessControlListDTO> aclToRemove = null)
        {
            EnsureObjectNotNull(env, "env");
            EnsureObjectNotNull(project, "project");

            if (targetObject != null)
            {
                if (targetObject.Type == ObjectType.Reserved)
                {
                    throw new ArgumentException(_localizedConstantsService.OBJECT_TYPE_REQUIRED, "Type");
                }
                else if (!string.IsNullOrEmpty(targetObject.Id))
                {
                    NameValueCollection queryParams = new NameValueCollection();
                    queryParams.Add("type", ((int)targetObject.Type).ToString());

                    dynamic content = new ExpandoObject();
                    // The body is built as a dictionary so FillACLParameter can add "acl" only
                    // when there is at least one operation.
                    var requestDictionary = (IDictionary<string, dynamic>)content;

                    FillACLParameter(requestDictionary, shouldPropagateAclToChildren, aclToReplace, aclToAdd, aclToRemove);
                    // The flag is written only when true; when false the key is left out instead
                    // of sent as false.
                    if (shouldPropagateAclToChildren)
                    {
                        requestDictionary.Add("propagateACLToChildren", shouldPropagateAclToChildren);
                    }

                    // The count is zero only when there are no ACL operations and propagation is
                    // off; that case throws below.
                    if (requestDictionary.Count > 0)
                    {
                        string json = JsonConvert.SerializeObject(content);
                        return await _restService.PutAsync<FullObjectInfo<EVRELORObjectDTO>>(AdminRestServicesURI.UpdateObject, env, project, queryParams, json, targetObject.Id);
                    }

                       throw new UpdateNoChangeException(Constants.FAILED_UPDATE_ACL_WITHOUT_CHANGE);
                }
                else
                {
                    throw new ArgumentException(_localizedConstantsService.OBJECT_ID_REQUIRED, "Id");
                }
            }
            else
            {
                throw new ArgumentNullException("targetObject", _localizedConstantsService.INVALID_VALUE_PROVIDED);
            }
        }
        #endregion

        /// <summary>
        /// Sets or clears certification through query parameters with an empty body. The bool is
        /// sent as "True" or "False" by ToString. env, project and targetObject are null-checked
        /// first, then the type and the id.
        /// </summary>
        public async Task<EVRELORObjectDTO> CertifyEVRELORObject(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO targetObject, bool isToBeCertified)
        {
            EnsureObjectNotNull(env, "env");
            EnsureObjectNotNull(project, "project");
            EnsureObjectNotNull(targetObject, "targetObject");

            if (targetObject.Type == ObjectType.Reserved)
            {
                throw new ArgumentException("The Type of the object is required", "Type");
            }
            else if (string.IsNullOrEmpty(targetObject.Id))
            {
                throw new ArgumentException("The Id of the object is required", "Id");
            }

            NameValueCollection queryParams = new NameValueCollection();
            queryParams.Add("type", ((int)targetObject.Type).ToString());
            queryParams.Add("certify", isToBeCertified.ToString());
            String jsonString = String.Empty;

            return await _restService.PutAsync<EVRELORObjectDTO>(AdminRestServicesURI.CertifyObject, env, project, queryParams, jsonString, targetObject.Id);
        }

        /// <summary>
        /// Flattens the three lists into one sequence of operations, each tagged with its
        /// dictionary key as the op. Null lists and null entries are skipped, and REMOVE entries
        /// carry null rights. For example, one ADD entry for trustee T with rights R and
        /// propagation off gives
        /// [{op:"ADD",trustee:"T",rights:R,denied:false,propagateToChildren:false}]. "acl" is added
        /// to the dictionary only when the result is not empty.
        /// </summary>
        private static void FillACLParameter(IDictionary<string, dynamic> parametersDictionary, bool shouldPropagateAclToChildren, IEnumerable<AccessControlListDTO> aclToReplace, IEnumerable<AccessControlListDTO> aclToAdd = null, IEnumerable<AccessControlListDTO> aclToRemove = null)
        {
            IEnumerable<dynamic> aclContent = new Dictionary<string, IEnumerable<AccessControlListDTO>>
            {
                { "REPLACE" , aclToReplace},
                { "ADD" , aclToAdd },
                { "REMOVE",  aclToRemove },
            }
            .Where(p => p.Value != null)
            .SelectMany(element => element.Value.Where(p => p != null).Select(obj => new
            {
                op = element.Key,
                trustee = obj.TrusteeId,
                rights = element.Key != "REMOVE" ? (AccessPermission?)obj.Rights : null,
                denied = obj.Deny,
                propagateToChildren = shouldPropagateAclToChildren
            }));

            // With propagation on, every operation is sent twice: once with propagateToChildren
            // true, from the first pass, and once with it false. Two REPLACE entries therefore
            // become four elements, the two true copies first.
            if (shouldPropagateAclToChildren)
            {
                // Clone turns the lazy query into a list so the false copies can be appended; the
                // foreach below enumerates the original query again.
                var clonedContent = Clone(aclContent);
                foreach (var contentElem in aclContent)
                {
                    clonedContent.Add(new
                    {
                        op = contentElem.op,
                        trustee = (string)contentElem.trustee,
                        rights = (AccessPermission?)contentElem.rights,
                        denied = contentElem.denied,
                        propagateToChildren = false
                    });
                }
                aclContent = clonedContent;
            }

            // Count() runs the query. An empty result leaves the dictionary untouched so the
            // caller can detect that there is no change.
            if (aclContent.Count() > 0)
            {
                // Without propagation this is still a lazy LINQ query, so Except and Intersect
                // actually run when the caller serializes the body.
                parametersDictionary.Add("acl", aclContent);
            }
        }

        /// <summary>
        /// Clones the specified list.
        /// </summary>
        /// <typeparam name="T">Type of the elements of the list</typeparam>
        /// <param name="acls">The acls to clone.</param>
        /// <returns>The Clon of the list</returns>
        private static List<T> Clone<T>(IEnumerable<T> acls)
        {
            // Copying into a new List evaluates the sequence once and returns a list that can be
            // appended to without changing the source.
            List<T> clon = new List<T>(acls);

            return clon;
        }

        /// <summary>
        /// Posts a new folder with name, description and parentId, and returns the created folder
        /// DTO. Unlike most methods here, every WorkstationWebException is converted:
        /// NOT_EXPECTED_TYPE and XML_SYNTAX_ERROR become DirectoryNotFoundException, and anything
        /// else becomes IOException. For example, a server message "Name exists" for folder "Q1"
        /// becomes "Name exists Folder:Q1".
        /// </summary>
        public async Task<FolderDTO> CreateNewFolder(EnvironmentDTO env, ProjectDTO project, IContainerDTO targetLocation, string folderName, string description)
        {
            if (targetLocation != null)
            {
                if (string.IsNullOrEmpty(targetLocation.Id))
                {
                    throw new ArgumentException("The folder id is required", "targetLocation");
                }

                // Only the folder name is checked; a null description is passed straight to the
                // serializer.
                if (!string.IsNullOrWhiteSpace(folderName))
                {
                    var folder = new
                    {
                        name = folderName,
                        description = description,
                        parentId = targetLocation.Id
                    };
                    string folderContent = JsonConvert.SerializeObject(folder);

                    try
                    {
                        return await _restService.PostAsync<FolderDTO>(AdminRestServicesURI.CreateFolder, env, project, folderContent);
                    }
                    catch (WorkstationWebException ex)
                    {
                        if (ex.Code == RestIServerErrorCode.NOT_EXPECTED_TYPE)
                        {
                            throw new System.IO.DirectoryNotFoundException(String.Format("The specified target is not a Folder({0})", targetLocation.Id), ex);
                        }
                        if (ex.Code == RestIServerErrorCode.XML_SYNTAX_ERROR)
                        {
                            throw new System.IO.DirectoryNotFoundException(String.Format("The path specified in sourceFileName or destFileName is invalid ({0})", targetLocation.Id), ex);
                        }
                        else if (!String.IsNullOrEmpty(ex.Message))
                        {
                            // The server message is kept and the folder name appended; the
                            // original exception is kept as the inner exception.
                            throw new System.IO.IOException(string.Format("{0} Folder:{1}", ex.Message, folderName), ex);
                        }
                        else
                        {
                            throw new System.IO.IOException(string.Format("Unknown Error while trying to create folder {0}", folderName), ex);
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("The DTO id is required", "folderName");
                }
            }
            else
            {
                throw new ArgumentNullException("targetLocation", "The Location cannot be null");
            }
        }

        /// <summary>
        /// Creates a project at environment level, so no ProjectDTO is involved. The name must not
        /// be blank. A null description is serialized as null under Newtonsoft's default settings,
        /// and the async flag goes in the query collection under ASYNC_HEADER_NAME.
        /// </summary>
        public async Task<RestStatusResponse> CreateNewApplication(EnvironmentDTO env, string appName, string description = null, bool isAsyncMode = false)
        {
            EnsureObjectNotNull(env, "env");
            if (string.IsNullOrWhiteSpace(appName))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "appName");
            }

            var folder = new
            {
                name = appName,
                description = description,
            };

            string appContent = JsonConvert.SerializeObject(folder);
            var queryParams = new NameValueCollection() { { ASYNC_HEADER_NAME, isAsyncMode.ToString() } };
            return await _restService.PostAsync<RestStatusResponse>(AdminRestServicesURI.CreateProject, env, appContent, queryParams);
        }
        /// <summary>
        /// objectId is required and goes in as the path argument; userId is added as a query
        /// parameter only when non-empty, otherwise the request is sent without it.
        /// </summary>
        public async Task<RowLevelSecurityFilterViewDTO> GetSecurityFilterView(EnvironmentDTO env, ProjectDTO project, string objectId, string userId = null, CancellationToken cancelToken = default(CancellationToken))
        {
            if (objectId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("objectId", "The object id is required");
            }

            var queryParams = new NameValueCollection();
            if (!string.IsNullOrEmpty(userId))
            {
                queryParams.Add("userId", userId);
            }

            var uri = AdminRestServicesURI.GetSecurityFilterView;
            return await _restService.GetAsync<RowLevelSecurityFilterViewDTO>(env, project, uri, queryParams, cancelToken, objectId);
        }

        /// <summary>
        /// Both ids are required and fill the URI in that order: dataset, then user. The filter DTO
        /// is serialized as the body, and the JsonDataDTO response is discarded.
        /// </summary>
        public async Task UpdateSecurityFilterView(EnvironmentDTO env, ProjectDTO project, string datasetId, string userId, RowLevelFilterDTO newFilterDTO, CancellationToken cancelToken = default(CancellationToken))
        {
            if (String.IsNullOrEmpty(datasetId) || String.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("The dataset id and user id are required");
            }

            var uri = AdminRestServicesURI.UpdateSecurityFilterView;

            var jsonString = JsonConvert.SerializeObject(newFilterDTO);

            await _restService.PutAsync<JsonDataDTO>(uri, env, project, null, jsonString, datasetId, userId);
        }

        #endregion Objects

        #region Dataset Objects

        /// <summary>
        /// Asks the task endpoint to create an instance through a multipart form with a fixed task
        /// id and the dataset id as reportID. The returned DTO's DatasetId is then set from the
        /// argument, so the instance can be linked back to its dataset.
        /// </summary>
        public async Task<DatasetInstanceTaskDTO> GetDatasetTaskInstance(EnvironmentDTO env, ProjectDTO project, string datasetId, CancellationToken cancelToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(datasetId))
            {
                throw new ArgumentNullException("datasetId", "The dataset id is required");
            }

            var queryParams = new Dictionary<string, string>();
            queryParams.Add("taskId", "DICreateEMMAReportInstance");
            queryParams.Add("reportID", datasetId);
            queryParams.Add("taskContentType", "json");
            queryParams.Add("taskEnv", "xhr");

            var dto = await _restService.PostMultipartFormAsync<DatasetInstanceTaskDTO>(SDKTasksURI.TaskProc, env, project, null, queryParams);

            dto.DatasetId = datasetId;

            return dto;
        }

        /// <summary>
        /// The instance's Id is sent as msgId; a null instance or an empty Id throws
        /// ArgumentNullException named messageId. The remaining form values are fixed constants
        /// sent as given.
        /// </summary>
        public async Task<JsonDataDTO<CubeDefinitionDTO>> GetCubeAttributes(EnvironmentDTO env, ProjectDTO project, DatasetInstanceTaskDTO datasetInstance, CancellationToken cancelToken = default(CancellationToken))
        {
            string msgId = datasetInstance?.Id;

            if (string.IsNullOrEmpty(msgId))
            {
                throw new ArgumentNullException("messageId", "The message id is required");
            }

            var queryParams = new Dictionary<string, string>();
            queryParams.Add("taskId", "qBuilder.GetReportXDADefinition");
            queryParams.Add("msgId", msgId);
            queryParams.Add("bindingflag", "2");
            queryParams.Add("previewflag", "513");
            queryParams.Add("browsetype", "261");
            queryParams.Add("taskContentType", "json");
            queryParams.Add("taskEnv", "xhr");

            var dto = await _restService.PostMultipartFormAsync<JsonDataDTO<CubeDefinitionDTO>>(SDKTasksURI.TaskProc, env, project, null, queryParams);

            return dto;
        }

        /// <summary>
        /// Posts a body that requests empty attribute and metric lists, with the dataset id as the
        /// path argument, and returns the created cube instance.
        /// </summary>
        public async Task<DatasetInstanceRestDTO> GetDatasetRestInstance(EnvironmentDTO env, ProjectDTO project, string datasetId, CancellationToken cancelToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(datasetId))
            {
                throw new ArgumentNullException("datasetId", "The dataset id is required");
            }

            string uri = AdminRestServicesURI.PostCubeInstance;
            string content = "{\"requestedObjects\":{\"attributes\":[],\"metrics\":[]}}";

            return await _restService.PostAsync<DatasetInstanceRestDTO>(uri, env, project, null, content, datasetId);
        }

        /// <summary>
        /// The null-conditional means a null cubeInstance makes the first test true, so InstanceId
        /// is never read. offset, limit and searchPattern are added only when non-empty. The path
        /// arguments are cube id, instance id and attribute id, in that order.
        /// </summary>
        public async Task<AttributeElementsDTO> GetAttributeElements(EnvironmentDTO env, ProjectDTO project, DatasetInstanceRestDTO cubeInstance, string attributeId, string searchPattern = null, string offset = null, string limit = null, CancellationToken cancelToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(cubeInstance?.Id) || string.IsNullOrEmpty(cubeInstance.InstanceId) || string.IsNullOrEmpty(attributeId))
            {
                throw new ArgumentNullException("The object id, instance id and attribute id are required");
            }

            var uri = AdminRestServicesURI.GetAttributeElements;

            var queryParams = new NameValueCollection();
            if (!string.IsNullOrEmpty(offset))
            {
                queryParams.Add("offset", offset);
            }

            if (!string.IsNullOrEmpty(limit))
            {
                queryParams.Add("limit", limit);
            }

            if (!string.IsNullOrEmpty(searchPattern))
            {
                queryParams.Add("searchPattern", searchPattern);
            }

            return await _restService.GetAsync<AttributeElementsDTO>(env, project, uri, queryParams, cancelToken, cubeInstance.Id, cubeInstance.InstanceId, attributeId);
        }
        /// <summary>
        /// The instance's InstanceId is sent as messageID and its Id as datasetID. Every form key
        /// is added whatever its value, including the optional ones, unlike GetAttributeElements,
        /// which leaves out empty values.
        /// </summary>
        public async Task<JsonDataDTO> GetRecursiveAttributeElements(EnvironmentDTO env, ProjectDTO project, DatasetInstanceRestDTO datasetInstance, string attributeId, string expressionXML, string searchPattern = null, string browseFlags = null, string offset = null, string limit = null, CancellationToken cancelToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(datasetInstance.Id) || string.IsNullOrEmpty(datasetInstance.InstanceId) || string.IsNullOrEmpty(attributeId))
            {
                throw new ArgumentNullException("The object id, instance id and attribute id are required");
            }

            var queryParams = new Dictionary<string, string>();
            queryParams.Add("taskId", "browseElements");
            queryParams.Add("messageID", datasetInstance.InstanceId);
            queryParams.Add("datasetID", datasetInstance.Id);
            queryParams.Add("attributeID", attributeId);
            queryParams.Add("blockBegin", offset);
            queryParams.Add("blockCount", limit);
            queryParams.Add("searchPattern", searchPattern);
            queryParams.Add("styleName", "MojoAttributeStyle");
            queryParams.Add("expressionXML", expressionXML);
            queryParams.Add("browseFlags", browseFlags);
            queryParams.Add("taskContentType", "json");
            queryParams.Add("taskEnv", "xhr");

            var dto = await _restService.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, project, null, queryParams);

            return dto;
        }
        #endregion

        /// <summary>
        /// Fetches full object info for the DTO's id, with its numeric type as the query parameter.
        /// A null DTO and an empty id both throw ArgumentNullException.
        /// </summary>
        public async Task<FullObjectInfo<DTOObject>> GetExtraInformation<DTOObject>(EnvironmentDTO env, ProjectDTO project, DTOObject objectDTO, CancellationToken cancelToken = default(CancellationToken)) where DTOObject : EVRELORObjectDTO
        {
            if (string.IsNullOrEmpty(objectDTO?.Id))
            {
                throw new ArgumentNullException("objectDTO", "The DTO id is required");
            }

            NameValueCollection queryParams = new NameValueCollection() { { "type", ((int)objectDTO.Type).ToString() } };

            string uri = AdminRestServicesURI.GetObject;
            return await _restService.GetAsync<FullObjectInfo<DTOObject>>(env, project, uri, queryParams, cancelToken, objectDTO.Id);
        }

        /// <summary>
        /// Same request as the overload above, but takes a raw type integer, which is sent without
        /// any range check; only the id is validated.
        /// </summary>
        public async Task<FullObjectInfo<DTOObject>> GetExtraInformation<DTOObject>(EnvironmentDTO env, ProjectDTO project, string objectId, int type, CancellationToken cancelToken = default(CancellationToken))
        {
            NameValueCollection queryParams = new NameValueCollection();
            if (!String.IsNullOrEmpty(objectId))
            {
                queryParams.Add("type", type.ToString());

                string uri = AdminRestServicesURI.GetObject;

                return await _restService.GetAsync<FullObjectInfo<DTOObject>>(env, project, uri, queryParams, cancelToken, objectId);
            }
            else
            {
                throw new ArgumentException("The DTO id is required", "objectId");
            }
        }

        /// <summary>
        /// FolderType.NotApplicable is rejected. Any other value is placed in the path as its integer.
        /// </summary>
        public async Task<FullObjectInfo<DTOObject>> GetFolderInformationByFolderType<DTOObject>(EnvironmentDTO env, ProjectDTO project, FolderType folderType, CancellationToken cancelToken = default(CancellationToken))
        {
            if (folderType != FolderType.NotApplicable)
            {
                string uri = AdminRestServicesURI.GetFolderObjectByType;
                // The folder type is cast to its integer and passed as the path argument.
                return await _restService.GetAsync<FullObjectInfo<DTOObject>>(env, project, uri, null, cancelToken, (int)folderType);
            }
            else
            {
                throw new ArgumentException("FolderType cannot be 0", "folderType");
            }
        }

        /// <summary>
        /// Gets the dashboard binary.
        /// </summary>
        /// <param name="dashboardId">Id of the dashboard.</param>
        /// <returns>Binary content of the dashboard requested.</returns>
        /// <inheritdoc/>
        public async Task<string> GetDashboardBinary(EnvironmentDTO env, ProjectDTO project, string dashboardId, CancellationToken cancelToken = default(CancellationToken))
        {
            string result = string.Empty;
            if (!string.IsNullOrWhiteSpace(dashboardId))
            {
                try
                {
                    string uri = AdminRestServicesURI.DownloadDashboard;
                    BinaryInfoDTO binaryDTO = await _restService.GetAsync<BinaryInfoDTO>(env, project, uri, null, cancelToken, dashboardId);
                    
                    // Assigns result and tests it in one step; only a non-null string reaches the
                    // return below.
                    if((result = binaryDTO.BinaryData) == null)
                    {
                       throw new Exception(_localizedConstantsService.CANNOT_GETBINARY_WHILE_DISCONNECTED);
                    }
                }
                catch (WorkstationWebException ex)
                {
                    if (ex.Code == RestIServerErrorCode.OBJECT_NOT_FOUND || ex.Code == RestIServerErrorCode.INCORRECT_PARAMETERS)
                    {
                        throw new System.IO.FileNotFoundException(String.Format("The Dashboard id={0} was not found", dashboardId), ex);
                    }

                    throw;
                }
            }
            else
            {
                throw new ArgumentException("The Dashboard id is required", "dashboardId");
            }

            return result;
        }

        /// <summary>
        /// Blank ids are filtered out before the shared call, so a list made only of blank ids ends
        /// in the ArgumentException from GetDataSourceBinary.
        /// </summary>
        public async Task<string> GetDatasetBinary(EnvironmentDTO env, ProjectDTO project, List<string> datasetIds, CancellationToken cancelToken = default(CancellationToken))
        {
            return await GetDataSourceBinary(env, project, datasetIds.Where(id => !id.IsNullOrEmpty()), cancelToken);
        }

        /// <summary>
        /// Behaves exactly like GetDatasetBinary; report ids are sent with the same Dataset type
        /// value.
        /// </summary>
        public async Task<string> GetReportBinary(EnvironmentDTO env, ProjectDTO project, List<string> reportIds, CancellationToken cancelToken = default(CancellationToken))
        {
            return await GetDataSourceBinary(env, project, reportIds.Where(id => !id.IsNullOrEmpty()), cancelToken);
        }

        /// <summary>
        /// Posts the ids to the dashboard-binary endpoint and returns the BinaryData string from
        /// the response. For example, ids "A", "" and "B" reach here as A and B, giving two dataset
        /// entries. The sequence is lazy: IsEmpty enumerates it once, and the serializer enumerates
        /// it again.
        /// </summary>
        private async Task<string> GetDataSourceBinary(EnvironmentDTO env, ProjectDTO project, IEnumerable<string> dataSourceIds, CancellationToken cancelToken)
        {
            if (dataSourceIds.IsEmpty())
            {
                throw new ArgumentException("The original source ids are required", "dataSourceIds");
            }

            string uri = AdminRestServicesURI.CreateDashboardBinary;
            var queryParams = new NameValueCollection()
            {

                ["msgIdOnly"] = "false",

            };

            // Every entry gets ObjectEditorType.Dataset as its type, whatever kind of source the
            // id came from.
            var content = new
            {
                datasets = dataSourceIds.Select(id => new
                {
                    type = ObjectEditorType.Dataset,
                    id
                })
            };

            String jsonString = JsonConvert.SerializeObject(content);

            BinaryInfoDTO binaryDTO = await _restService.PostAsync<BinaryInfoDTO>(uri, env, project, queryParams, jsonString, cancelToken);
            return binaryDTO.BinaryData;
        }

        /// <summary>
        /// Returns the raw Data string of the response without parsing it.
        /// </summary>
        public async Task<string> GetPluginVisList(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.PluginVisList;
            var json = await _restService.GetAsync<JsonDataDTO>(env, project, uri, null, cancelToken);
            return json.Data;
        }

        /// <summary>
        /// Same shape as GetPluginVisList: one GET and the raw Data string.
        /// </summary>
        public async Task<string> GetColorPaletteList(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.ColorPaletteList;
            var json = await _restService.GetAsync<JsonDataDTO>(env, project, uri, null, cancelToken);
            return json.Data;
        }

        /// <summary>
        /// A plain GET with no query parameters or path arguments; the response is returned as
        /// deserialized.
        /// </summary>
        public async Task<JsonDataDTO<OnetierAccessTokenDTO>> GetOnetierAccessToken(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.GetOnetierAccessToken;
            return await _restService.GetAsync<JsonDataDTO<OnetierAccessTokenDTO>>(env, project, uri, null, cancelToken);
        }

        public async Task<JsonDataDTO<DesktopsDataDTO>> GetOnetierProjectInfo(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.GetOnetierProjectInfo;
            return await _restService.GetAsync<JsonDataDTO<DesktopsDataDTO>>(env, project, uri, null, cancelToken);
        }

        /// <summary>
        /// options is sent only when non-empty; otherwise the query collection goes out empty.
        /// </summary>
        public async Task<JsonDataDTO<DesktopsDataDTO>> GetSecurityFilter(EnvironmentDTO env, ProjectDTO project, string options, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.GetSecurityFilter;

            var queryParams = new NameValueCollection();
            if (!options.IsNullOrEmpty())
            {
                queryParams.Add("options", options);
            }

            return await _restService.GetAsync<JsonDataDTO<DesktopsDataDTO>>(env, project, uri, queryParams, cancelToken);
        }

        public async Task<JsonDataDTO<DesktopsDataDTO>> GetDFCSchema(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.GetDFCSchema;
            return await _restService.GetAsync<JsonDataDTO<DesktopsDataDTO>>(env, project, uri, null, cancelToken);
        }

        /// <summary>
        /// The base64 payload is wrapped as the single "model" property of the JSON body.
        /// </summary>
        public async Task<JsonDataDTO<DesktopsDataDTO>> ExecuteOnetierDataset(EnvironmentDTO env, ProjectDTO project, String base64EncodedData, CancellationToken cancelToken = default(CancellationToken))
        {
            string uri = AdminRestServicesURI.ExecuteLiveDataset;
            string json = JsonConvert.SerializeObject(new { model = base64EncodedData });

            return await _restService.PostAsync<JsonDataDTO<DesktopsDataDTO>>(uri, env, project, json);
        }

        /// <summary>
        /// Saves a dashboard on Web
        /// </summary>         
        /// <returns>Packed DTO containing server answer</returns>
        public async Task<EVRELORObjectDTO> SaveDashboardBinary(EnvironmentDTO env, ProjectDTO project, IContainerDTO location, string name, string description, string binaryContent64)
        {
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("The Name of the dashboard is required", "name");
            }

            if (String.IsNullOrWhiteSpace(binaryContent64))
            {
                throw new ArgumentException("The Binary contents of the dashboard are required", "binaryContent64");
            }

            EVRELORObjectDTO res;
            if (!String.IsNullOrWhiteSpace(location.Id))
            {
                string uri = AdminRestServicesURI.UploadDashboard;

                var content = new
                {
                    folderId = location.Id,
                    name = name,
                    description = description,
                    model = binaryContent64
                };
                String jsonString = JsonConvert.SerializeObject(content);

                try
                {
                    EVRELORObjectDTO dto = await _restService.PostAsync<EVRELORObjectDTO>(uri, env, project, jsonString);
                    res = dto as EVRELORObjectDTO;
                }
                catch (WorkstationWebException ex)
                {
                    if (ex.Code == RestIServerErrorCode.XML_SYNTAX_ERROR)
                    {
                        throw new System.IO.DirectoryNotFoundException("The path specified in sourceFileName or destFileName is invalid", ex);
                    }
                    else
                    {
                        throw ex;
                    }
                }
            }
            else
            {
                throw new ArgumentException("The Location id is required", "Id");
            }

            return res;

        }

        /// <summary>
        /// Reads the "scriptContent" token from the JSON response. For a string value,
        /// JToken.ToString returns the text without surrounding quotes.
        /// </summary>
        public async Task<string> GetScriptContent(EnvironmentDTO env, ProjectDTO project, string scriptId, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(env, "env");
            EnsureObjectNotNull(project, "project");
            EnsureValidID(scriptId, "scriptId");

            string uri = AdminRestServicesURI.DownloadScript;

            JToken json = await _restService.GetAsync<JToken>(env, project, uri, null, cancelToken, scriptId);
            return json.SelectToken("scriptContent").ToString();
        }

        /// <summary>
        /// Saves a script, that can be of type Python or Jupyter.
        /// </summary>
        /// <param name="name">Name of the script.</param>
        /// <param name="scriptContent">Content of the script.</param>
        /// <param name="type">Type of the script.</param>
        /// <param name="description">Script description.</param>
        /// <remarks>The other params are implicit in the Restful request done.</remarks>
        /// <returns>Id of the saved script.</returns>
        public async Task<string> SaveScriptContent(EnvironmentDTO environment, ProjectDTO project, IContainerDTO location, string name, string scriptContent, ClientObjectType type, String description = "")
        {
            environment.EnsureObjectNotNull("environment");
            project.EnsureObjectNotNull("project");
            location.EnsureObjectNotNull("location");
            scriptContent.EnsureObjectNotNull("scriptContent");
            name.EnsureStringNotEmpty("name");

            string uri = AdminRestServicesURI.UploadScript;

            //EVRELOR api requires 'python' string for Python scripts. But the util method returns 'pythonscript'
            string evrelorApiType = type == ClientObjectType.PythonScript ? "python" : "jupyterNotebook";

            var content = new
            {
                name = name,
                description = description,
                content = scriptContent,
                type = evrelorApiType,
                folderId = location.Id
            };

            String jsonString = JsonConvert.SerializeObject(content);

            JToken json = await _restService.PostAsync<JToken>(uri, environment, project, jsonString);
           
            return json.SelectToken(ID_PROPERTY).ToString();
        }

        #region File Exporting / Importing / Migration

        /// <summary>
        /// Gets the publish information.
        /// </summary>
        /// <param name="envDTO">The environment dto.</param>
        /// <param name="projectDTO">The project dto.</param>
        /// <param name="cancelToken">The cancel token.</param>
        /// <returns>
        /// A PublishInfoDTO object with all recipients the object has been publish to
        /// </returns>
        public async Task<PublishInfoDTO> GetPublishInformation(EnvironmentDTO envDTO, ProjectDTO projectDTO, String objectId, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureValidID(objectId, "objectId");
            PublishInfoDTO publishInfoDTO = null;
            string uri = AdminRestServicesURI.GetPublishInfo;
            try
            {
                publishInfoDTO = await _restService.GetAsync<PublishInfoDTO>(envDTO, projectDTO, uri, null, cancelToken, objectId);
            }
            catch (WorkstationWebException wEx)
            {
                if ((wEx.Code != RestIServerErrorCode.UNSPECIFIED || !Object.Equals(SPECIAL_PUBLISH_INFO, wEx.Message)) &&
                    wEx.Code != RestIServerErrorCode.NOT_PUBLISHED)
                {
                    throw;
                }
            }

            return publishInfoDTO;
        }

        /// <summary>
        /// Posts the publish action for the object.
        /// </summary>
        /// <param name="envDTO">The environment dto.</param>
        /// <param name="projectDTO">The project dto.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="recipients">The recipients.</param>
        /// <returns>
        /// Return a RestStatusResponse object telling if all operation was successful
        /// and giving information where any issue was found while processing it
        /// </returns>
        public async Task<RestStatusResponse> PublishObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, String objectId, IEnumerable<IOwner> recipients)
        {
            EnsureValidID(objectId, "objectId");
            if (recipients != null)
            {
                string uri = AdminRestServicesURI.PublishObject;

                string contentString = GetPublishJsonString(objectId, recipients);
                return await _restService.PostAsync<RestStatusResponse>(uri, envDTO, projectDTO, contentString);
            }
            else
            {
                throw new ArgumentException("Recipients are required", "recipients");
            }
        }

        /// <summary>
        /// For object "X" and recipients "u1" and "u2" this gives
        /// {"objectId":"X","recipients":[{"id":"u1"},{"id":"u2"}]}.
        /// </summary>
        private static String GetPublishJsonString(String objectId, IEnumerable<IOwner> recipients)
        {
            var content = new
            {
                objectId = objectId,
                recipients = recipients.Select(recipient => new { id = recipient.Id })
            };
            return JsonConvert.SerializeObject(content);
        }

        /// <summary>
        /// Removes the object from publication to remote users
        /// </summary>
        /// <param name="envDTO">The environment dto.</param>
        /// <param name="projectDTO">The project dto.</param>
        /// <param name="objectId">The object id.</param>
        /// <returns>
        /// Return a RestStatusResponse object telling if all operation was successful
        /// and giving information where any issue was found while processing it
        /// </returns>
        public async Task<RestStatusResponse> UnpublishObject(EnvironmentDTO envDTO, ProjectDTO projectDTO, String objectId)
        {
            EnsureValidID(objectId, "objectId");

            return await _restService.DeleteAsync<RestStatusResponse>(AdminRestServicesURI.UnpublishObject, envDTO, projectDTO, null, objectId);
        }

        /// <summary>
        /// Removes the object from publication for the specific library
        /// </summary>
        /// <param name="envDTO">The environment dto.</param>
        /// <param name="projectDTO">The project dto.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="userId">The user id.</param>
        /// <returns>
        /// Return a RestStatusResponse object telling if all operation was successful
        /// and giving information where any issue was found while processing it
        /// </returns>
        public async Task<RestStatusResponse> UnpublishObjectFromUserLibrary(EnvironmentDTO envDTO, ProjectDTO projectDTO, String objectId, String userId)
        {
            EnsureValidID(objectId, "objectId");
            EnsureValidID(userId, "userId");

            object[] params_ = { objectId, userId };
            return await _restService.DeleteAsync<RestStatusResponse>(AdminRestServicesURI.UnpublishObjectFromRecipientLibraries, envDTO, projectDTO, null, params_);
        }

        /// <summary>
        /// Gets the dataset definition, and builds the object to be transferred
        /// </summary>
        /// <param name="envDTO">The environment dto.</param>
        /// <param name="projectDTO">The project dto.</param>
        /// <param name="datasetId">The dataset id.</param>
        /// <param name="cancelToken">The cancel token.</param>
        /// <returns>A DatasetDTO object with the information for transfer</returns>
        public async Task<DatasetDTO> GetDatasetDefinition(EnvironmentDTO envDTO, ProjectDTO projectDTO, String datasetId, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureValidID(datasetId, "datasetId");
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureObjectNotNull(projectDTO, "projectDTO");
            var json = await _restService.GetAsync<JToken>(envDTO, projectDTO, AdminRestServicesURI.GetDatasetDefinition, new NameValueCollection(), cancelToken, datasetId);
            var result = _restService.ProcessJTokenResponse<JToken>(json, "result");
            var definition = _restService.ProcessJTokenResponse<JToken>(result, "definition");
            DatasetDTO returnDTO = _restService.ProcessJTokenResponse<DatasetDTO>(definition, "availableObjects");
            returnDTO.Name = json.SelectToken("name").ToString();
            returnDTO.Id = json.SelectToken("id").ToString();
            return returnDTO;
        }

        #endregion 

        /// <summary>
        /// Sends at environment level, without a project. The list must be non-empty with no blank
        /// ids, and SendEmailHelper builds the JSON body.
        /// </summary>
        public async Task<RestStatusResponse> SendEmail(EnvironmentDTO envDTO, List<string> userIds, EmailNotificationType notificationType, string subject, string content, bool isHTML = true, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDTO, "envDTO");
            EnsureValidIDs(userIds, "userIds");

            string uri = AdminRestServicesURI.SendEmail;
            string json = SendEmailHelper.GenerateEmailJson(userIds, notificationType, subject, content, isHTML);

            return await _restService.PostAsync<RestStatusResponse>(uri, envDTO, json);
        }

        /// <summary>
        /// With the defaults, offset 0 and limit -1, no pagination parameters are sent; see
        /// GetPaginationParams.
        /// </summary>
        public async Task<PaginationResult<RecommendationDTO>> GetRecommendations(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, int offset = 0, int limit = -1, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureObjectNotNull(projectDto, "projectDto");
            EnsureValidID(objectId, "objectId");
            var paginationParams = new NameValueCollection();

            string uri = AdminRestServicesURI.GetRecommendationObjects;

            // This NameValueCollection.Add overload copies every entry of the pagination
            // collection into this one.
            paginationParams.Add(GetPaginationParams(offset, limit));
            return await _restService.GetAsync<PaginationResult<RecommendationDTO>>(envDto, projectDto, uri, paginationParams, cancelToken, objectId);
        }

        /// <summary>
        /// Returns the object's VLDB property sets, with its numeric type as the query parameter
        /// and the object id in the path.
        /// </summary>
        public async Task<List<VLDBPropertySetDTO>> GetObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, ObjectType objectType, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureObjectNotNull(projectDto, "projectDto");
            EnsureValidID(objectId, "objectId");
            EnsureObjectNotNull(objectType, "objectType");

            var queryParameters = new NameValueCollection();

            string uri = AdminRestServicesURI.GetObjectVLDBPropertySets;
            queryParameters.Add("type", ((int)objectType).ToString());

            return await _restService.GetAsync<List<VLDBPropertySetDTO>>(envDto, projectDto, uri, queryParameters, cancelToken, objectId);
        }

        /// <summary>
        /// propertyName and updateInfoJson must both be non-blank. The JSON is sent as-is, without
        /// parsing, and the path arguments are object id, then property name.
        /// </summary>
        public async Task<RestStatusResponse> UpdateObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, string propertyName, ObjectType objectType, string updateInfoJson, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureObjectNotNull(projectDto, "projectDto");
            EnsureValidID(objectId, "objectId");
            EnsureObjectNotNull(objectType, "objectType");
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentNullException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            if (string.IsNullOrWhiteSpace(updateInfoJson))
            {
                throw new ArgumentNullException(_localizedConstantsService.INVALID_VALUE_PROVIDED);
            }

            var queryParameters = new NameValueCollection();
            string uri = AdminRestServicesURI.UpdateObjectVLDBPropertySets;

            queryParameters.Add("type", ((int)objectType).ToString());

            return await _restService.PutAsync<RestStatusResponse>(uri, envDto, projectDto, queryParameters, updateInfoJson, objectId, propertyName);
        }

        /// <summary>
        /// Sends a DELETE with the same type parameter and id path as the get call.
        /// </summary>
        public async Task<RestStatusResponse> DeleteObjectVLDBPropertySets(EnvironmentDTO envDto, ProjectDTO projectDto, string objectId, ObjectType objectType, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureObjectNotNull(projectDto, "projectDto");
            EnsureValidID(objectId, "objectId");
            EnsureObjectNotNull(objectType, "objectType");

            var queryParameters = new NameValueCollection();

            string uri = AdminRestServicesURI.DeleteObjectVLDBPropertySets;
            queryParameters.Add("type", ((int)objectType).ToString());

            return await _restService.DeleteAsync<RestStatusResponse>(uri, envDto, projectDto, queryParameters, objectId);
        }

        /// <summary>
        /// An environment-level request that uses the GetAsync overload taking no project.
        /// </summary>
        public async Task<EnvironmentConfigDTO> GetEnvironmentConfiguration(EnvironmentDTO envDto, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            string uri = AdminRestServicesURI.GetRepositoryConfiguration;

            return await _restService.GetAsync<EnvironmentConfigDTO>(envDto, uri, null, cancelToken);
        }

        /// <summary>
        /// The body holds "id" only when MetaDataId is non-empty, and "platformAnalyticsEnvInfo"
        /// when either the URL or the project id is not null. With neither, the body is just "{}".
        /// </summary>
        public async Task<RestStatusResponse> UpdateEnvironmentConfiguration(EnvironmentDTO envDto, EnvironmentConfigDTO envConfigDTO, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureObjectNotNull(envConfigDTO, "envConfigDTO");

            string uri = AdminRestServicesURI.UpdateRepositoryConfiguration;

            dynamic content = new ExpandoObject();
            var requestDictionary = (IDictionary<string, object>)content;

            if (!string.IsNullOrEmpty(envConfigDTO.MetaDataId))
            {
                requestDictionary.Add(ID_PROPERTY, envConfigDTO.MetaDataId);
            }

            if (envConfigDTO.PAConfigEnvironmentUrl != null || envConfigDTO.PAConfigProjectId != null)
            {
                // The nested DTO is serialized to a string first, so it reaches the body as a
                // JSON-encoded string value, not a nested object.
                string platformAnalyticsEnvInfo = JsonConvert.SerializeObject(new PlatformAnalyticsEnvInfoDTO
                {
                    EnvironmentURL = envConfigDTO.PAConfigEnvironmentUrl,
                    ProjectId = envConfigDTO.PAConfigProjectId
                });

                requestDictionary.Add("platformAnalyticsEnvInfo", platformAnalyticsEnvInfo);
            }

            string json = JsonConvert.SerializeObject(content);

            return await _restService.PutAsync<RestStatusResponse>(uri, envDto, json, cancelToken);
        }

        /// <summary>
        /// The body is a one-element array that pairs the property set id with its list of actions;
        /// the path arguments are the object id and the numeric object type.
        /// </summary>
        public async Task<RestStatusResponse> UpdatePropertySetValues(EnvironmentDTO envDto, string objectId, ObjectType objectType, string propertySetId, List<PropertySetValueDTO> updatedValues, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureValidID(objectId, "objectId");
            EnsureObjectNotNull(objectType, "objectType");
            EnsureObjectNotNull(objectId, "updatedValues");

       
            string uri = AdminRestServicesURI.UpdatePropertySetValues;

            var jsonBody = new[] { new { id = propertySetId, actions = updatedValues } };
     
            return await _restService.PutAsync<RestStatusResponse>(uri, envDto, JsonConvert.SerializeObject(jsonBody), objectId, (int)objectType);
        }

        /// <summary>
        /// The indexes are joined with commas, so [1,4,7] is sent as "1,4,7" and an empty array as
        /// an empty value. The path arguments are object id, numeric type and property set id.
        /// </summary>
        public async Task<List<PropertySetValueDTO>> GetPropertySetValues(EnvironmentDTO envDto, string objectId, ObjectType objectType, string propertySetId, int[] propertyIndexes, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureValidID(objectId, "objectId");
            EnsureObjectNotNull(objectType, "objectType");
            EnsureObjectNotNull(propertySetId, "propertySetId");

            string uri = AdminRestServicesURI.GetPropertySetValues;

            var queryParams = new NameValueCollection();
            queryParams.Add("propertyIdList", String.Join(",", propertyIndexes));

            return await _restService.GetAsync<List<PropertySetValueDTO>>(envDto, uri, queryParams, cancelToken, objectId, (int)objectType, propertySetId);
        }

        /// <summary>
        /// Returns engine.versionProperties from the project's settings response, converted to a
        /// list of PropertySetValueDTO.
        /// </summary>
        public async Task<List<PropertySetValueDTO>> GetProjectEngineSettings(EnvironmentDTO envDto, string projectId, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureObjectNotNull(envDto, "envDto");
            EnsureValidID(projectId, "projectId");

            string uri = AdminRestServicesURI.GetProjectEngineSettings;

            var json = await _restService.GetAsync<JToken>(envDto, uri, null, cancelToken, projectId);
            
            return json.SelectToken("engine").SelectToken("versionProperties").ToObject<List<PropertySetValueDTO>>();
        }

        /// <summary>
        /// Uses the DeleteAsync overload that takes env and project first, followed by the URI and
        /// a JSON body holding the shortcut's id and name.
        /// </summary>
        public async Task<RestStatusResponse> RemoveShortcutFromLibrary(EnvironmentDTO envDto, ProjectDTO projectDto, LibraryShortcutDTO shortcutDto)
        {
            EnsureObjectNotNull(envDto, nameof(envDto));
            EnsureObjectNotNull(projectDto, nameof(projectDto));
            EnsureObjectNotNull(shortcutDto, nameof(shortcutDto));
            EnsureValidID(shortcutDto.Id, nameof(shortcutDto.Id));

            string uri = AdminRestServicesURI.RemoveShortcutFromLibrary;
            string bodyParams = JsonConvert.SerializeObject(new { nodeId = shortcutDto.Id, nodeName = shortcutDto.Name });

            return await _restService.DeleteAsync<RestStatusResponse>(envDto, projectDto, uri, bodyParams, null);
        }
        #endregion

        /// <summary>
        /// Null, empty and whitespace-only ids all throw ArgumentException with the localized
        /// invalid-id message and the given parameter name.
        /// </summary>
        private void EnsureValidID(string id, string propertyName)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_ID_PROVIDED, propertyName);
            }
        }

        /// <summary>
        /// Rejects an empty list or any blank entry; for example, ["a"," "] throws. The localized
        /// invalid-id message is used when no message is passed.
        /// </summary>
        private void EnsureValidIDs(List<String> ids, string propertyName, string msg = null)
        {
            if (ids.IsEmpty() || ids.Any(id => String.IsNullOrWhiteSpace(id)))
            {
                if (msg == null)
                {
                    msg = _localizedConstantsService.INVALID_ID_PROVIDED;
                }
                throw new ArgumentException(msg, propertyName);
            }
        }

        /// <summary>
        /// Throws ArgumentNullException that names the parameter and uses the localized
        /// invalid-value text as its message.
        /// </summary>
        private void EnsureObjectNotNull(object obj, string propertyName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(propertyName, _localizedConstantsService.INVALID_VALUE_PROVIDED);
            }
        }

        /// <summary>
        /// offset is added only when above zero and limit only when zero or more. For example, (0,
        /// 20) gives limit=20 only, (40, -1) gives offset=40 only, and (0, 0) sends limit=0.
        /// </summary>
        private NameValueCollection GetPaginationParams(int offset, int limit)
        {
            var result = new NameValueCollection();
            if (offset > 0)
            {
                result.Add("offset", offset.ToString());
            }

            if (limit > -1)
            {
                result.Add("limit", limit.ToString());
            }

            return result;
        }
    }
}
