/*
 * Wraps a REST client to run, inspect, change, save and export live dossier instances on a server
 * environment and project. Most calls take an environment and project, check their ids, build a
 * JSON body or query values, and pass the route constant and ordered path values to the shared
 * IRestService, returning its typed reply. A DossierInstanceDTO carries two ids through the flow:
 * Id is the instance and ObjectId is the dossier it was run from. ExecuteDossier,
 * ExecuteLinkDossier and TriggerReprompt fill in ObjectId, which EnsureDossierInstance requires
 * before later calls like DeleteInstance, ForwardLiveManipulation or GetPromptResponse. Two calls
 * instead post or get against a task-processing route using form or query values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.DTO.Rest.LiveDossier;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;

namespace Workstation.Model.Services.Rest
{
    public class LiveDossierService : ILiveDossierService
    {
        /// <summary>
        /// Set once in the constructor and shared by every request this service makes.
        /// </summary>
        private IRestService _restService;
        /// <summary>
        /// Query key repeated once per node key in GetDossierData; the two keys below work the same
        /// way for selector keys and partial-update node keys.
        /// </summary>
        private const string PARTIAL_RETRIEVAL_NODEKEY_TAG = "nodeKeys";
        private const string PARTIAL_UPDATE_SELECTORKEY_TAG = "selectors";
        private const string PARTIAL_UPDATE_NODEKEY_TAG = "partialUpdateNodeKeys";
        /// <summary>
        /// Added with the value "true" by GetDossierData and GetPromptResponse only when pause mode
        /// is asked for.
        /// </summary>
        private const string EXCLUDE_DATA_TAG = "excludeData";
        private const string EXCLUDE_DATA_TAG_VALUE = "true";
        /// <summary>
        /// Shared, read-only defaults for the full-data GetDossierData request; bool.ToString()
        /// yields "False", so includeTOC goes out as that text. Callers copy these values rather
        /// than adding to the collection, since one instance serves every call.
        /// </summary>
        private NameValueCollection _dossierInstanceWithDataQueryValues = new NameValueCollection()
        {
            { "resultFlag", 3.ToString() },
            { "includeTOC", false.ToString()}
        };
        /// <summary>
        /// Base query for GetPromptResponse, which copies it into a fresh collection before adding
        /// the pause-mode flag so this shared field is never changed.
        /// </summary>
        private NameValueCollection _promptDossierQueryValues = new NameValueCollection()
        {
            { "resultFlag", 3.ToString() },
        };
        /// <summary>
        /// Query for GetDossierDefinition, which hits the same data route as GetDossierData but
        /// with resultFlag 1 and includeTOC "True" instead of 3 and "False".
        /// </summary>
        private NameValueCollection _dossierInstanceWithoutDataQueryValues = new NameValueCollection()
        {
            { "resultFlag", 1.ToString() },
            { "includeTOC", true.ToString()}
        };
        public LiveDossierService(IRestService restService)
        {
            _restService = restService;
        }
        /// <summary>
        /// Runs the dossier to create a new instance and returns it with ObjectId set to the
        /// dossier's id. The route takes the dossier id as its only path value.
        /// </summary>
        public async Task<DossierInstanceDTO> ExecuteDossier(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO dossierDTO, bool isPauseMode = false)
        {
            string dossierId = dossierDTO.Id;
            // With pause mode off the request body stays empty; with it on the body is
            // {"pauseMode":true}.
            string body = string.Empty;
            if(isPauseMode)
            {
                body = JsonConvert.SerializeObject(new { pauseMode = true });
            }
            var result = await _restService.PostAsync<DossierInstanceDTO>(AdminRestServicesURI.ExecuteLiveDossier,
                                                                          env,
                                                                          project,
                                                                          null,
                                                                          body,
                                                                          dossierId);
            // The reply is stamped with the dossier id so it carries both ids that
            // EnsureDossierInstance checks. Later calls such as DeleteInstance or
            // ApplyPromptAnswer read ObjectId for their route.
            result.ObjectId = dossierId;
            return result;
        }
        /// <summary>
        /// Same execute route as ExecuteDossier, but the caller supplies the whole JSON body as a
        /// ready string. It is sent as given, without the re-serialisation that
        /// FormatSerializedJson applies elsewhere.
        /// </summary>
        public async Task<DossierInstanceDTO> ExecuteLinkDossier(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO dossierDTO, string jsonSerializedBody)
        {
            string dossierId = dossierDTO.Id;
            var result = await _restService.PostAsync<DossierInstanceDTO>(AdminRestServicesURI.ExecuteLiveDossier,
                                                                          env,
                                                                          project,
                                                                          null,
                                                                          jsonSerializedBody,
                                                                          dossierId);
            result.ObjectId = dossierId;
            return result;
        }

        /// <summary>
        /// Creates a new dossier instance from one or more source objects. It throws
        /// ArgumentNullException when the sequence is empty and ArgumentException when any item is
        /// not a type that IsValidToCreateDossier accepts. Unlike the execute methods, the reply's
        /// ObjectId is returned as the server filled it.
        /// </summary>
        public async Task<DossierInstanceDTO> CreateNewDossier(EnvironmentDTO env, ProjectDTO project, IEnumerable<EVRELORObjectDTO> basedOnDTOs)
        {
            if (basedOnDTOs.IsEmpty())
            {
                throw new ArgumentNullException("basedOnDTOs", "Currently, we can't execute new dossier without selected objects.");
            }

            if(basedOnDTOs.Any(p => !IsValidToCreateDossier(p)))
            {
                throw new ArgumentException("Currently, we only support create dossier from dataset or dossier", "basedOnDTOs");
            }

            // Each source becomes one entry of the "datasets" array, e.g.
            // {"datasets":[{"subtype":<int of Type>,"id":"...","name":"..."}]}. The type check
            // above uses GetClientObjectType, while subtype here is the raw Type cast to int.
            var requestBodyData = basedOnDTOs.Select(dto => new { subtype = (int)dto.Type, id = dto.Id, name = dto.Name });
            var content = JsonConvert.SerializeObject(new { datasets = requestBodyData });
            var result = await _restService.PostAsync<DossierInstanceDTO>(AdminRestServicesURI.CreateLiveDossier,
                                                                          env,
                                                                          project,
                                                                          null,
                                                                          content);
            return result;
        }

        /// <summary>
        /// Whitelist of client object types that may seed a new dossier: chart, dossier, dataset,
        /// grid, cube and app-schema cube. Any other type, including ones added to the enum later,
        /// falls to default and is rejected.
        /// </summary>
        private bool IsValidToCreateDossier(EVRELORObjectDTO dto)
        {
            switch (dto.GetClientObjectType())
            {
                case ClientObjectType.Chart:
                case ClientObjectType.Dossier:
                case ClientObjectType.Dataset:
                case ClientObjectType.Grid:
                case ClientObjectType.Cube:
                case ClientObjectType.AppSchemaCube:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Deletes the server instance. The route takes the dossier id then the instance id, so
        /// both must be set on the DTO, which EnsureDossierInstance enforces.
        /// </summary>
        public async Task<RestStatusResponse> DeleteInstance(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO instance)
        {
            EnsureDossierInstance(instance);

            string dossierId = instance.ObjectId;
            string instanceId = instance.Id;
            var response = await _restService.DeleteAsync<RestStatusResponse>(AdminRestServicesURI.DeleteDossierInstance,
                                                                              env,
                                                                              project,
                                                                              null,
                                                                              dossierId,
                                                                              instanceId);
            return response;
        }

        /// <summary>
        /// Fetches the instance's definition with no data, using the resultFlag 1 / includeTOC
        /// query. Only the instance id is checked here; dossierId goes into the route unchecked.
        /// The fresh CancellationToken never fires, so the request cannot be cancelled.
        /// </summary>
        public async Task<JsonDataDTO<DossierInstanceDTO>> GetDossierDefinition(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId)
        {
            if (dossierInstanceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstanceId");
            }
            var response = await _restService.GetAsync<JsonDataDTO<DossierInstanceDTO>>(env,
                                                                                        project,
                                                                                        AdminRestServicesURI.GetLiveDossierData,
                                                                                        _dossierInstanceWithoutDataQueryValues,
                                                                                        new CancellationToken(),
                                                                                        dossierId,
                                                                                        dossierInstanceId);

            return response;
        }

        /// <summary>
        /// Gets the dossier's hierarchy by dossier id alone, with no query values. This is the only
        /// read here that passes the caller's cancel token through.
        /// </summary>
        public async Task<DossierHierarchyDTO> GetDossierHierarchy(EnvironmentDTO env, ProjectDTO project, string dossierId, CancellationToken cancelToken = new CancellationToken())
        {
            dossierId.EnsureValidId("dossierId");
            var response = await _restService.GetAsync<DossierHierarchyDTO>(env,
                                                                             project,
                                                                             AdminRestServicesURI.GetDossierHierarchy,
                                                                             null,
                                                                             cancelToken,
                                                                             dossierId);
            return response;
        }

        /// <summary>
        /// Reads one visualisation's data as raw JSON. All four ids are validated first, then
        /// passed as path values in the order dossier, instance, chapter, visualisation.
        /// </summary>
        public async Task<JToken> GetDossierVisualization(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId, string chapterKey, string visualizationKey, string offset = null, string limit = null, CancellationToken cancelToken = new CancellationToken())
        {
            dossierId.EnsureValidId("dossierId");
            dossierInstanceId.EnsureValidId("dossierInstanceId");
            chapterKey.EnsureValidId("chapterKey");
            visualizationKey.EnsureValidId("visualizationKey");

            string uri = AdminRestServicesURI.GetDossierVisualizationData;
            NameValueCollection query = new NameValueCollection();
            // Paging values are optional. Each is added only when it is non-empty, so passing
            // neither sends an empty query and leaves paging to the server.
            if (!string.IsNullOrEmpty(offset))
            {
                query.Add("offset", offset);
            }
            if (!string.IsNullOrEmpty(limit))
            {
                query.Add("limit", limit);
            }

            var response = await _restService.GetAsync<JToken>(env,
                                                               project,
                                                               uri,
                                                               query,
                                                               cancelToken,
                                                               dossierId,
                                                               dossierInstanceId,
                                                               chapterKey,
                                                               visualizationKey);
            return response;
        }

        /// <summary>
        /// Fetches instance data, optionally limited to certain nodes or updated for given
        /// selectors. The query is built as a list of pairs rather than a NameValueCollection so
        /// each key can repeat, one pair per value. For example, nodesKeys {"K1","K2"} yields
        /// nodeKeys=K1 and nodeKeys=K2 as separate pairs.
        /// </summary>
        public async Task<JsonDataDTO<DossierInstanceDTO>> GetDossierData(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId, string[] nodesKeys = null, string[] selectorKeys = null, string[] partialUpdateNodes = null, bool isPauseMode=false)
        {
            if (dossierInstanceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstanceId");
            }
            string uri = AdminRestServicesURI.GetLiveDossierData;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            // Copies the shared defaults into the per-call list first, so the pairs added below
            // never alter the instance field.
            _dossierInstanceWithDataQueryValues.AllKeys.ForEach(p => parameters.Add(new KeyValuePair<string,string>(p, _dossierInstanceWithDataQueryValues[p])));
            
            if (isPauseMode)
            {
                parameters.Add(new KeyValuePair<string, string>(EXCLUDE_DATA_TAG, EXCLUDE_DATA_TAG_VALUE));
            }
            
            if (nodesKeys != null)
            {
                nodesKeys.ForEach(n => parameters.Add(new KeyValuePair<string, string>(PARTIAL_RETRIEVAL_NODEKEY_TAG, n)));
            }

            if (selectorKeys != null)
            {
                selectorKeys.ForEach(s => parameters.Add(new KeyValuePair<string, string>(PARTIAL_UPDATE_SELECTORKEY_TAG, s)));
            }
            if(partialUpdateNodes != null)
            {
                partialUpdateNodes.ForEach(s => parameters.Add(new KeyValuePair<string, string>(PARTIAL_UPDATE_NODEKEY_TAG, s)));
            }

            // This GetAsync overload takes the route first and a list of pairs, unlike the other
            // reads here that pass a NameValueCollection after env and project.
            var response = await _restService.GetAsync<JsonDataDTO<DossierInstanceDTO>>(uri,
                                                                                        env,
                                                                                        project,
                                                                                        parameters,
                                                                                        new CancellationToken(),
                                                                                        dossierId,
                                                                                        dossierInstanceId);
            return response;
        }

        /// <summary>
        /// Saves the running instance back over its dossier, using the dossier's own name and
        /// description and placing it in parentFolderId. The route is built from the dossier id
        /// then the instance id.
        /// </summary>
        public async Task<DossierInstanceDTO> SaveDossierData(EnvironmentDTO env, ProjectDTO project, EVRELORObjectDTO dossierDTO, string dossierInstanceId, string parentFolderId)
        {
            if (dossierInstanceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstanceId");
            }
            string dossierId = dossierDTO.Id;
            string uri = AdminRestServicesURI.SaveLiveDossier;
            string body = JsonConvert.SerializeObject(new
            {
                description = dossierDTO.Description,
                folderID = parentFolderId,
                name = dossierDTO.Name,
            });

            var response = await _restService.PostAsync<DossierInstanceDTO>(uri,
                                                                            env,
                                                                            project,
                                                                            null,
                                                                            body,
                                                                            dossierId,
                                                                            dossierInstanceId);

            return response;
        }

        /// <summary>
        /// Saves the instance as a new dossier with the given name, description and folder. The
        /// body always sets overwrite to true, and sends promptOption as its integer enum value,
        /// defaulting to ShowPromptAndDiscardCurrentAnswers.
        /// </summary>
        public async Task<DossierInstanceDTO> SaveAsAnotherDossier(EnvironmentDTO env, ProjectDTO project, string dossierId, string dossierInstanceId, string parentFolderId, string newName, string description, PromptOption promptOption = PromptOption.ShowPromptAndDiscardCurrentAnswers)
        {
            if (dossierInstanceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstanceId");
            }
            string uri = AdminRestServicesURI.SaveLiveDossierAs;
            string body = JsonConvert.SerializeObject(new
            {
                description = description,
                folderID = parentFolderId,
                name = newName,
                overwrite = true,
                promptOption = (int) promptOption
            });

            var response = await _restService.PostAsync<DossierInstanceDTO>(uri,
                                                                            env,
                                                                            project,
                                                                            null,
                                                                            body,
                                                                            dossierId,
                                                                            dossierInstanceId);

            // When the reply has no Id but does have ObjectId, that value is moved into Id and
            // ObjectId is cleared. As a result, a reply of {ObjectId:"X"} comes back as {Id:"X",
            // ObjectId:null}.
            if(response!=null && response.Id.IsNullOrEmpty())
            {
                response.Id = response.ObjectId;
                response.ObjectId = null;
            }

            return response;
        }

        /// <summary>
        /// Exports to PDF, choosing the route by viNodeKey. With an empty key the whole dossier is
        /// exported; otherwise only that visualisation is, with its key added as a third path
        /// value.
        /// </summary>
        public async Task<BinaryInfoDTO> GetPdfBinary(EnvironmentDTO envDTO,
                                                      ProjectDTO projectDTO,
                                                      string dossierId,
                                                      string dossierInstanceId,
                                                      string viNodeKey,
                                                      string jsonSerializedContent)
        {
            if (dossierId == null || dossierInstanceId == null)
            {
                throw new ArgumentNullException("dossierInstanceId");
            }

            // Export single VI or export whole dossier
            if (viNodeKey.IsNullOrEmpty())
            {
                var result = await _restService.PostAsync<BinaryInfoDTO>(AdminRestServicesURI.ExportLivePDF, envDTO, projectDTO, null, jsonSerializedContent, dossierId, dossierInstanceId);
                return result;
            }
            else
            {
                var result = await _restService.PostAsync<BinaryInfoDTO>(AdminRestServicesURI.ExportSingleLiveVizToPDF, envDTO, projectDTO, null, jsonSerializedContent, dossierId, dossierInstanceId, viNodeKey);
                return result;
            }
        }

        /// <summary>
        /// Exports one visualisation to CSV and returns the Data string of the reply. Both the
        /// instance id and the visualisation key are required, since the route has no whole-dossier
        /// form.
        /// </summary>
        public async Task<string> GetCSVBinary(EnvironmentDTO envDTO,
                                                       ProjectDTO projectDTO,
                                                       string dossierId,
                                                       string dossierInstanceId,
                                                       string viNodeKey,
                                                       string jsonSerializedContent)
        {
            if (dossierInstanceId.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstanceId");
            }

            if(viNodeKey.IsNullOrEmpty())
            {
                throw new ArgumentNullException("viNodeKey");
            }

            MediaTypeWithQualityHeaderValue mediaType = new MediaTypeWithQualityHeaderValue("*/*");
            var result = await _restService.PostAsync<JsonDataDTO>(AdminRestServicesURI.ExportLiveCSV, envDTO, projectDTO, jsonSerializedContent, mediaType, dossierId, dossierInstanceId, viNodeKey);
            return result.Data;
        }

        /// <summary>
        /// Issues a PUT with an empty body to refresh the instance. The dossier id comes from the
        /// parameter rather than from the DTO, so only the instance Id is checked.
        /// </summary>
        public async Task<JsonDataDTO> RefreshInstance(EnvironmentDTO envDTO, ProjectDTO projectDTO, string dossierId, DossierInstanceDTO dossierInstance)
        {
            if (dossierInstance == null || dossierInstance.Id.IsNullOrEmpty())
            {
                throw new ArgumentNullException("dossierInstance");
            }
            var result = await _restService.PutAsync<JsonDataDTO>(AdminRestServicesURI.RefreshDossierInstance,
                                                                      envDTO,
                                                                      projectDTO,
                                                                      null,
                                                                      string.Empty,
                                                                      dossierId,
                                                                      dossierInstance.Id);
            return result;
        }

        /// <summary>
        /// Sends a manipulation to the running instance and returns the updated instance data. The
        /// JSON is re-serialised first, so malformed input fails here before any request is made.
        /// </summary>
        public async Task<JsonDataDTO<DossierInstanceDTO>> ForwardLiveManipulation(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, string jsonSerializedContent)
        {
            EnsureDossierInstance(dossierInstance);
            jsonSerializedContent = FormatSerializedJson(jsonSerializedContent);

            string url = AdminRestServicesURI.ApplyManipulation;
            var response = await _restService.PostAsync<JsonDataDTO<DossierInstanceDTO>>(url,
                                                                                          env,
                                                                                          project,
                                                                                          null,
                                                                                          jsonSerializedContent,
                                                                                          dossierInstance.ObjectId,
                                                                                          dossierInstance.Id);
            return response;
        }

        /// <summary>
        /// Posts prompt answers to the instance, with the same checks and JSON normalisation as
        /// ForwardLiveManipulation but to the prompt-answer route.
        /// </summary>
        public async Task<JsonDataDTO> ApplyPromptAnswer(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, string jsonSerializedContent)
        {
            EnsureDossierInstance(dossierInstance);
            jsonSerializedContent = FormatSerializedJson(jsonSerializedContent);

            string url = AdminRestServicesURI.ApplyPromptAnswer;
            var response = await _restService.PostAsync<JsonDataDTO>(url,
                                                                      env,
                                                                      project,
                                                                      null,
                                                                      jsonSerializedContent,
                                                                      dossierInstance.ObjectId,
                                                                      dossierInstance.Id);

            return response;
        }

        /// <summary>
        /// Shared guard for calls that address an instance by both ids. A null DTO, or one missing
        /// either Id or ObjectId, throws ArgumentNullException with no parameter name.
        /// </summary>
        private static void EnsureDossierInstance(DossierInstanceDTO dossierInstance)
        {
            if (dossierInstance == null || dossierInstance.Id.IsNullOrEmpty() || dossierInstance.ObjectId.IsNullOrEmpty())
            {
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Round-trips the text through Newtonsoft, which parses it and writes it back compactly.
        /// For example, "{ \"a\" : 1 }" becomes "{\"a\":1}". Text that is not valid JSON makes the
        /// parser throw, and null or empty text throws ArgumentNullException.
        /// </summary>
        private static string FormatSerializedJson(string jsonSerializedContent)
        {
            if (jsonSerializedContent.IsNullOrEmpty())
            {
                throw new ArgumentNullException();
            }

            jsonSerializedContent = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(jsonSerializedContent));
            return jsonSerializedContent;
        }
        /// <summary>
        /// Reads instance data after prompting, with resultFlag 3 and, in pause mode,
        /// excludeData=true. The copy constructor gives a per-call collection, so adding the flag
        /// leaves the shared field untouched.
        /// </summary>
        public async Task<JsonDataDTO<DossierInstanceDTO>> GetPromptResponse(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance, bool isPauseMode = false)
        {
            EnsureDossierInstance(dossierInstance);
            string uri = AdminRestServicesURI.GetLiveDossierData;
            string dossierId = dossierInstance.ObjectId;
            string dossierInstanceId = dossierInstance.Id;
            NameValueCollection queryValues = new NameValueCollection(_promptDossierQueryValues);
            if (isPauseMode)
            {
                queryValues.Add(EXCLUDE_DATA_TAG, EXCLUDE_DATA_TAG_VALUE);
            }
            var response = await _restService.GetAsync<JsonDataDTO<DossierInstanceDTO>>(env,
                                                                                        project,
                                                                                        uri,
                                                                                        queryValues,
                                                                                        new CancellationToken(),
                                                                                        dossierId,
                                                                                        dossierInstanceId);
            return response;
        }

        /// <summary>
        /// Starts re-prompting on the instance with an empty POST body. Because the reply's
        /// ObjectId is overwritten with the dossier id, it can be passed straight to
        /// GetPromptResponse or ApplyPromptAnswer.
        /// </summary>
        public async Task<DossierInstanceDTO> TriggerReprompt(EnvironmentDTO env, ProjectDTO project, DossierInstanceDTO dossierInstance)
        {
            EnsureDossierInstance(dossierInstance);

            string url = AdminRestServicesURI.BeginRePrompt;
            var result = await _restService.PostAsync<DossierInstanceDTO>(url,
                                                                          env,
                                                                          project,
                                                                          null,
                                                                          string.Empty,
                                                                          dossierInstance.ObjectId,
                                                                          dossierInstance.Id);
            result.ObjectId = dossierInstance.ObjectId;
            return result;
        }

        /// <summary>
        /// Forwards a web task as a multipart form to the task-processing route. Binary parameters
        /// arrive as base64 strings and are decoded to bytes before posting. When the binary
        /// dictionary counts as empty under IsEmpty, only the plain action parameters are sent.
        /// </summary>
        public async Task<JsonDataDTO> ForwardWebTask(EnvironmentDTO env, 
                                                      ProjectDTO project, 
                                                      Dictionary<string, string> actionParameters, 
                                                      Dictionary<string, string> binaryParameters = null)
        {
            if (binaryParameters.IsEmpty())
            {
                var result = await _restService.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, project, null, actionParameters);
                return result;
            }
            else
            {
                Dictionary<string, byte[]> binaryDictionary = new Dictionary<string, byte[]>();
                // Convert.FromBase64String throws FormatException on any value that is not valid
                // base64, which stops the whole call before anything is posted.
                binaryParameters.ForEach(p => binaryDictionary.Add(p.Key, Convert.FromBase64String(p.Value)));
                var result = await _restService.PostMultipartFormAsync<JsonDataDTO>(SDKTasksURI.TaskProc, env, project, null, actionParameters, binaryDictionary);
                return result;
            }
        }
        /// <summary>
        /// Fetches an embedded image through the task route using a GET query that names the task,
        /// the instance (msgID) and the image object (oid). The raw bytes are returned
        /// base64-encoded in Data, so callers receive text rather than a byte array.
        /// </summary>
        public async Task<JsonDataDTO> GetEmbeddedImage(EnvironmentDTO envDTO, 
                                                        ProjectDTO projectDTO,
                                                        string dossierInstanceId,
                                                        string imageObjectId)
        {
            NameValueCollection queryValues = new NameValueCollection()
            {
                 {"msgID", dossierInstanceId },
                 {"oid", imageObjectId },
                 {"taskContentType", "json" },
                 {"taskEnv", "xhr" },
                 {"taskId", "getRWEmbeddedImage" }
            };
            var result = await _restService.GetAsync<byte[]>(envDTO,
                                                        projectDTO,
                                                        SDKTasksURI.TaskProc,
                                                        queryValues);
            return new JsonDataDTO() { Data = Convert.ToBase64String(result) };
        }
    }

}
