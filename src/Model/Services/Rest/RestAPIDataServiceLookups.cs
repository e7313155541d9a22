/*
 * Looks up environment and project content through an IRestService: projects, server info, folder
 * listings, library shortcuts, certificates, feature flags and typed object searches. Each object
 * search turns a ClientObjectType into two things drawn from the same pair of tables: query-string
 * type values sent to the search URI, and per-subtype predicates applied to the response. A search
 * runs through SearchForObjects, and GetObjects then filters the result. The multi-project
 * overloads start one task per project at the same time, gather results keyed by project in
 * completion order, and report failures through a callback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Consul;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Services.Rest {

    public class RestAPIDataServiceLookups : IAPIDataServiceLookups {
        private IRestService _restService;
        /// <summary>
        /// Paging defaults for the unpaged search. Every unpaged lookup sends offset 0 and limit -1
        /// to the search URI.
        /// </summary>
        private readonly int NO_LIMIT = -1;
        private readonly int NO_OFFSET = 0;
        /// <summary>
        /// Query-string key under which every subtype number is stored. LoadFiltersBySubType reads
        /// the same key back, so both tables depend on it.
        /// </summary>
        private const string TYPE_VALUE = "type";
        /// <summary>
        /// Static but assigned in the constructor, so each new instance replaces the logger that
        /// all instances share.
        /// </summary>
        private static ILog _logger;

        /// <summary>
        /// Client-side predicates for the types listed here; any other type falls back to
        /// !ShouldBeHidden() in GetQueryFilters. Dossier and ReportServicesDocument are both
        /// queried with the Dossier subtype, so these predicates are what separate them:
        /// IsDossier() keeps one set and its negation keeps the other.
        /// </summary>
        private Dictionary<ClientObjectType, Predicate<EVRELORObjectDTO>> _queryFilters = new Dictionary<ClientObjectType, Predicate<EVRELORObjectDTO>> {
            { ClientObjectType.Dossier, (EVRELORObjectDTO dash) => dash.IsDossier() && !dash.ShouldBeHidden() },
            { ClientObjectType.ReportServicesDocument, (EVRELORObjectDTO doc) => !doc.IsDossier() && !doc.ShouldBeHidden() }
        };

        /// <summary>
        /// Type values each ClientObjectType adds to a search. Types with several subtypes store
        /// repeated "type" entries, so GetValues(TYPE_VALUE) returns all of them, for example three
        /// for Dataset and three for Grid. A type missing here, such as Chart, adds no type value
        /// and gets no subtype filter. These collections are shared, so SearchForObjects copies
        /// them before adding the paging keys.
        /// </summary>
        private Dictionary<ClientObjectType, NameValueCollection> _queryValues = new Dictionary<ClientObjectType, NameValueCollection> {
            { ClientObjectType.Dossier,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.Dossier).ToString() } } },
            { ClientObjectType.ReportServicesDocument,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.Dossier).ToString() } } },
            { ClientObjectType.HyperCard,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.HyperCard).ToString() } } },
            { ClientObjectType.Dataset,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.ReportEmmaCube).ToString() },  { TYPE_VALUE, ((int)ObjectSubtype.ReportCube).ToString() },  { TYPE_VALUE, ((int)ObjectSubtype.ReportEmmaCubeIRR).ToString() } } },
            { ClientObjectType.Grid,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.ReportGrid).ToString() },  { TYPE_VALUE, ((int)ObjectSubtype.Grid2).ToString() },  { TYPE_VALUE, ((int)ObjectSubtype.GridTemplate).ToString() } } },
            { ClientObjectType.PythonScript,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.CommandManagerScriptPython).ToString() } } },
            { ClientObjectType.JupyterNotebook,  new NameValueCollection() { { TYPE_VALUE, ((int)ObjectSubtype.CommandManagerScriptJupyterNotebook).ToString() } } }
        };

        /// <summary>
        /// Takes the REST service used by every lookup; no request is made here.
        /// </summary>
        public RestAPIDataServiceLookups(IRestService restService) {
            _restService = restService;
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Lists the environment's projects in one request. A null env is rejected with
        /// ArgumentException before any call is made.
        /// </summary>
        public async Task<List<ProjectDTO>> GetProjects(EnvironmentDTO env, CancellationToken cancelToken = default) {
            if (env != null) {
                var projects = await _restService.GetAsync<List<ProjectDTO>>(env, AdminRestServicesURI.ListProjects, null, cancelToken);
                return projects;
            } else {
                throw new ArgumentException("environment Cannot be null", nameof(env));
            }
        }

        /// <summary>
        /// Validates both arguments first, then passes projectName as the extra argument of the
        /// GetProject request.
        /// </summary>
        public async Task<ProjectDTO> GetProject(EnvironmentDTO env, string projectName, CancellationToken cancelToken = default) {
            if (env == null) {
                throw new ArgumentException("Environment cannot be null", nameof(env));
            } else if (projectName.IsNullOrEmpty()) {
                throw new ArgumentException("Project name cannot be null or empty", nameof(projectName));
            }

            return await _restService.GetAsync<ProjectDTO>(env, AdminRestServicesURI.GetProject, null, cancelToken, projectName);
        }

        /// <summary>
        /// Uses the same null check as GetProjects, then fetches the connected server's details in
        /// one request.
        /// </summary>
        public async Task<ServerInfoDTO> GetIServerDetails(EnvironmentDTO env, CancellationToken cancelToken = default) {
            if (env != null) {
                var iServerDetails = await _restService.GetAsync<ServerInfoDTO>(env, AdminRestServicesURI.GetConnectedIServerInfo, null, cancelToken);
                return iServerDetails;
            } else {
                throw new ArgumentException("environment Cannot be null", nameof(env));
            }
        }

        /// <summary>
        /// Delegates to the string overload using the folder's Id. In that overload an empty Id
        /// selects the root folder.
        /// </summary>
        public async Task<List<EVRELORObjectDTO>> GetFolderContents(EnvironmentDTO env, ProjectDTO project, FolderDTO currentFolder, CancellationToken cancelToken = default) {
            if (currentFolder.Id == string.Empty) {
                new ArgumentOutOfRangeException(nameof(currentFolder), "A folder id is required to get its contents");
            }

            return await GetFolderContents(env, project, currentFolder.Id, cancelToken);
        }

        /// <summary>
        /// Chooses the URI from folderId: a null or empty id lists the root folder with no id
        /// argument, and any other id goes to the folder URI. Either way, objects with the Hidden
        /// flag, or for which ShouldBeHidden() is true, are removed before returning.
        /// </summary>
        public async Task<List<EVRELORObjectDTO>> GetFolderContents(EnvironmentDTO env, ProjectDTO project, string folderId, CancellationToken cancelToken = default) {
            var url = AdminRestServicesURI.GetRootFolder;
            List<EVRELORObjectDTO> response = null;
            if (!string.IsNullOrEmpty(folderId)) {
                url = AdminRestServicesURI.GetFolder;
                response = await _restService.GetAsync<List<EVRELORObjectDTO>>(env, project, url, null, cancelToken, folderId);
            } else {
                response = await _restService.GetAsync<List<EVRELORObjectDTO>>(env, project, url, null, cancelToken);
            }

            response = response.Where(o => !o.Hidden && !o.ShouldBeHidden()).ToList();
            return response;
        }

        /// <summary>
        /// Returns the personal objects folder as received. Unlike GetFolderContents, it applies no
        /// hidden-object filtering.
        /// </summary>
        public async Task<List<EVRELORObjectDTO>> GetMyPersonalObjectsFolderContents(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var url = AdminRestServicesURI.GetMyPersonalObjectsFolderContents;
            var myPersonalObjectFolder = await _restService.GetAsync<List<EVRELORObjectDTO>>(env, project, url, null, cancelToken);
            return myPersonalObjectFolder;

        }

        /// <summary>
        /// Lists one project's root folder and pairs the list with that project, so the
        /// multi-project overload can key its dictionary by it.
        /// </summary>
        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetFolderContents(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            List<EVRELORObjectDTO> result = null;
            result = await GetFolderContents(env, project, string.Empty, cancelToken);
            return new KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>(project, result);
        }

        /// <summary>
        /// Starts a root-folder request for every project at once, then awaits them in completion
        /// order. A finished task's result is added under its project. Cancellation is only logged
        /// at debug level, and other failures are collected. Projects that failed or were cancelled
        /// are left out of the dictionary. Collected failures reach exceptionsCallBack as one
        /// AggregateException after all tasks end; with a null callback they are discarded.
        /// </summary>
        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetFolderContents(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            Dictionary<ProjectDTO, List<EVRELORObjectDTO>> results = new Dictionary<ProjectDTO, List<EVRELORObjectDTO>>();
            var allEx = new List<Exception>();
            List<Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>>> EnvTasks = new List<Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>>>();

            foreach (var project in projectsInEnvironment) {
                Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> projectTask = GetFolderContents(env, project, cancelToken);
                EnvTasks.Add(projectTask);
            }

            while (EnvTasks.Count > 0) {
                // WhenAny returns the completed task itself, so awaiting it below rethrows that
                // task's own exception rather than an AggregateException. The task must also be
                // removed so it is not picked again.
                Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> nextTask = await Task.WhenAny(EnvTasks);
                EnvTasks.Remove(nextTask);
                try {
                    KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>> results1 = await nextTask;
                    // Add is inside the try, so a project listed twice makes Add throw
                    // ArgumentException, which is collected like a failed request.
                    results.Add(results1.Key, results1.Value);
                } catch (OperationCanceledException e) {
                    _logger.Debug("Operation Canceled", e);
                } catch (Exception e) {
                    allEx.Add(e);
                }
            }

            if (allEx.Count > 0 && exceptionsCallBack != null) {
                var aggregateEx = new AggregateException(allEx);
                exceptionsCallBack.Invoke(aggregateEx);
            }

            return results;
        }

        /// <summary>
        /// Unpaged search: sends NO_OFFSET and NO_LIMIT and flattens the page's Result into a list.
        /// </summary>
        private async Task<List<DTOObject>> SearchForObjects<DTOObject>(EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, CancellationToken cancelToken = default) where DTOObject : EVRELORObjectDTO {
            var result = await SearchForObjects<DTOObject>(env, project, queryStringParameters, NO_OFFSET, NO_LIMIT, cancelToken);
            return result.Result.ToList();
        }

        private async Task<PaginationResult<DTOObject>> SearchForObjects<DTOObject>(EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, int offset, int limit, CancellationToken cancelToken = default) where DTOObject : EVRELORObjectDTO {
            // Copies the caller's parameters, so setting the paging keys below never alters the
            // caller's collection or the shared _queryValues entries.
            NameValueCollection queryStringParameters2 = new NameValueCollection();
            queryStringParameters2.Add(queryStringParameters);
            var url = AdminRestServicesURI.GetSearchResults;
            // The indexer replaces any existing value, so these three keys carry exactly the
            // values set here even if the input already held them.
            queryStringParameters2["getAncestors"] = "false";
            queryStringParameters2["offset"] = offset.ToString();
            queryStringParameters2["limit"] = limit.ToString();
            var response = await _restService.GetAsync<PaginationResult<DTOObject>>(env, project, url, queryStringParameters2, cancelToken);
            return response;
        }

        /// <summary>
        /// Unpaged single-project search. It runs ApplyFilters when filters are given and pairs the
        /// list with its project for the multi-project overload.
        /// </summary>
        private async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetObjects(EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters,
            CancellationToken cancelToken = default, Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> filters = null) {
            var result = await SearchForObjects<EVRELORObjectDTO>(env, project, queryStringParameters, cancelToken);
            var finalResult = result;
            if (filters != null) {
                finalResult = ApplyFilters(finalResult, filters);
                return new KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>(project, finalResult);
            }

            return new KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>(project, finalResult);
        }

        /// <summary>
        /// Paged search. Filtering replaces Result on the returned page, so the page can hold fewer
        /// items than limit. A null Result stays null, because ApplyFilters returns its input
        /// unchanged when original is null.
        /// </summary>
        private async Task<PaginationResult<EVRELORObjectDTO>> GetObjects(EnvironmentDTO env, ProjectDTO project, NameValueCollection queryStringParameters, int offset, int limit, CancellationToken cancelToken = default, Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> filters = null) {
            var result = await SearchForObjects<EVRELORObjectDTO>(env, project, queryStringParameters, offset, limit, cancelToken);
            if (filters != null) {
                result.Result = ApplyFilters(result.Result?.ToList(), filters);
            }

            return result;
        }

        /// <summary>
        /// Has two modes. With one filter, its predicate runs over every object regardless of
        /// subtype. With several, each object is tested only by the predicate for its own Subtype,
        /// objects whose subtype is not a key are dropped, and the output is grouped subtype by
        /// subtype rather than kept in input order. For Grid the keys are ReportGrid, Grid2 and
        /// GridTemplate, so an object of any other subtype is removed. Null or empty filters, or a
        /// null list, return original as is.
        /// </summary>
        private List<EVRELORObjectDTO> ApplyFilters(List<EVRELORObjectDTO> original, Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> filters) {
            var results = new List<EVRELORObjectDTO>();
            if (filters != null && filters.Count > 0 && original != null) {
                if (filters.Count == 1) {
                    return original.FindAll(filters.FirstOrDefault().Value);
                } else {
                    foreach (var filter in filters) {
                        var result = original.Where(o => o.Subtype == filter.Key).ToList().FindAll(filter.Value);
                        results.AddRange(result);
                    }

                    return results;
                }
            }

            return original;
        }

        /// <summary>
        /// Multi-project search built like the folder version: one task per project started at
        /// once, results collected in completion order, and failures sent to exceptionsCallBack.
        /// Projects whose task failed or was cancelled are missing from the returned dictionary.
        /// </summary>
        private async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetObjects(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, NameValueCollection queryStringParameters, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default, Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> filter = null) {
            Dictionary<ProjectDTO, List<EVRELORObjectDTO>> results = new Dictionary<ProjectDTO, List<EVRELORObjectDTO>>();
            var allEx = new List<Exception>();
            List<Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>>> EnvTasks = new List<Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>>>();

            foreach (var project in projectsInEnvironment) {
                Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> projectTask = GetObjects(env, project, queryStringParameters, cancelToken, filter);
                EnvTasks.Add(projectTask);
            }

            while (EnvTasks.Count > 0) {
                // Checked before each wait, so cancellation throws OperationCanceledException out
                // of this method and discards results already gathered, rather than returning a
                // partial dictionary.
                cancelToken.ThrowIfCancellationRequested();

                Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> nextTask = await Task.WhenAny(EnvTasks);
                EnvTasks.Remove(nextTask);
                try {
                    KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>> results1 = await nextTask;
                    results.Add(results1.Key, results1.Value);
                } catch (OperationCanceledException e) {
                    _logger.Debug("Operation Canceled", e);
                } catch (Exception e) {
                    allEx.Add(e);
                }
            }

            if (allEx.Count > 0 && exceptionsCallBack != null) {
                var aggregateEx = new AggregateException(allEx);
                exceptionsCallBack.Invoke(aggregateEx);
            }

            return results;
        }

        /// <summary>
        /// Paged dossier search. It queries the Dossier subtype and keeps objects for which
        /// IsDossier() is true and ShouldBeHidden() is false. Because the filter has a single key,
        /// the predicate is applied to every returned object.
        /// </summary>
        public async Task<PaginationResult<EVRELORObjectDTO>> GetDossiers(EnvironmentDTO env, ProjectDTO project, int offset, int limit, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Dossier);
            var queryValues = GetQueryValues(ClientObjectType.Dossier);
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, typeOfFilters);
        }

        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetDossiers(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Dossier);
            var queryValues = GetQueryValues(ClientObjectType.Dossier);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetDossiers(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Dossier);
            var queryValues = GetQueryValues(ClientObjectType.Dossier);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Sends the same query as GetDossiers, since both types share the Dossier subtype. Here
        /// the predicate keeps objects for which IsDossier() is false.
        /// </summary>
        public async Task<PaginationResult<EVRELORObjectDTO>> GetRSDs(EnvironmentDTO env, ProjectDTO project, int offset, int limit, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.ReportServicesDocument);
            var queryValues = GetQueryValues(ClientObjectType.ReportServicesDocument);
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, typeOfFilters);
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetRSDs(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.ReportServicesDocument);
            var queryValues = GetQueryValues(ClientObjectType.ReportServicesDocument);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, typeOfFilters);
        }

        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetRSDs(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.ReportServicesDocument);
            var queryValues = GetQueryValues(ClientObjectType.ReportServicesDocument);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Chart has no entry in _queryValues, so the search sends no type value. GetQueryFilters
        /// also yields an empty dictionary, which ApplyFilters treats as no filtering.
        /// </summary>
        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetCharts(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Chart);
            var queryValues = GetQueryValues(ClientObjectType.Chart);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Passes null filters. The single-project overload reaches the same unfiltered list
        /// through Chart's empty filter dictionary.
        /// </summary>
        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetCharts(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var queryValues = GetQueryValues(ClientObjectType.Chart);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, null);
        }

        /// <summary>
        /// Grid covers three subtypes, so ApplyFilters takes its multi-filter branch and keeps only
        /// objects of those subtypes that pass !ShouldBeHidden().
        /// </summary>
        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetGrids(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Grid);
            var queryValues = GetQueryValues(ClientObjectType.Grid);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetGrids(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Grid);
            var queryValues = GetQueryValues(ClientObjectType.Grid);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Reports use the Grid type values and filters, so every GetReports overload queries and
        /// filters exactly as GetGrids does.
        /// </summary>
        public async Task<PaginationResult<EVRELORObjectDTO>> GetReports(EnvironmentDTO env, ProjectDTO project, int offset, int limit, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Grid);
            var queryValues = GetQueryValues(ClientObjectType.Grid);
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, typeOfFilters);
        }

        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetReports(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Grid);
            var queryValues = GetQueryValues(ClientObjectType.Grid);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetReports(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Grid);
            var queryValues = GetQueryValues(ClientObjectType.Grid);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, typeOfFilters);
        }

        public async Task<PaginationResult<EVRELORObjectDTO>> GetDatasets(EnvironmentDTO env, ProjectDTO project, int offset, int limit, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Dataset);
            var queryValues = GetQueryValues(ClientObjectType.Dataset);
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, typeOfFilters);
        }

        public async Task<KeyValuePair<ProjectDTO, List<EVRELORObjectDTO>>> GetDatasets(EnvironmentDTO env, ProjectDTO project, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.Dataset);
            var queryValues = GetQueryValues(ClientObjectType.Dataset);
            return await GetObjects(env, project, queryValues, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Unlike the single-project overload, this passes null filters, so objects are checked
        /// neither by subtype nor by ShouldBeHidden().
        /// </summary>
        public async Task<Dictionary<ProjectDTO, List<EVRELORObjectDTO>>> GetDatasets(EnvironmentDTO env, List<ProjectDTO> projectsInEnvironment, Action<AggregateException> exceptionsCallBack, CancellationToken cancelToken = default) {
            var queryValues = GetQueryValues(ClientObjectType.Dataset);
            return await GetObjects(env, projectsInEnvironment, queryValues, exceptionsCallBack, cancelToken, null);
        }

        /// <summary>
        /// HyperCard has one subtype and no entry in _queryFilters, so the default
        /// !ShouldBeHidden() predicate runs over every returned object.
        /// </summary>
        public async Task<PaginationResult<EVRELORObjectDTO>> GetHyperCards(EnvironmentDTO env, ProjectDTO project, int offset, int limit, CancellationToken cancelToken = default) {
            var typeOfFilters = GetQueryFilters(ClientObjectType.HyperCard);
            var queryValues = GetQueryValues(ClientObjectType.HyperCard);
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, typeOfFilters);
        }

        /// <summary>
        /// Merges several client types into one search. For [Dossier, Grid] the query carries four
        /// type values and the filter dictionary has four subtype keys, so each object is tested by
        /// its own subtype's predicate. Dossier and ReportServicesDocument share a subtype key, so
        /// listing both leaves only the later type's predicate for that key. An empty list sends no
        /// type values and applies no filter.
        /// </summary>
        public async Task<PaginationResult<EVRELORObjectDTO>> GetObjects(EnvironmentDTO env, ProjectDTO project, List<ClientObjectType> clientTypes, int offset, int limit, CancellationToken cancelToken = default) {
            var filters = GetQueryFilters(clientTypes.ToArray());
            var queryValues = GetQueryValues(clientTypes.ToArray());
            return await GetObjects(env, project, queryValues, offset, limit, cancelToken, filters);
        }

        /// <summary>
        /// Appends every value of each known type's collection. NameValueCollection.Add keeps
        /// repeated keys, so "type" accumulates values across types. Unknown types are skipped.
        /// </summary>
        private NameValueCollection GetQueryValues(params ClientObjectType[] clientTypes) {
            var queryValues = new NameValueCollection();
            foreach (var type in clientTypes) {
                NameValueCollection value;
                if (_queryValues.TryGetValue(type, out value)) {
                    queryValues.Add(value);
                }
            }

            return queryValues;
        }

        /// <summary>
        /// Takes the type's predicate from _queryFilters, or a default that only drops
        /// ShouldBeHidden() objects. It then stores that predicate under each subtype the type
        /// queries.
        /// </summary>
        private Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> GetQueryFilters(params ClientObjectType[] clientTypes) {
            var filters = new Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>>();

            foreach (var type in clientTypes) {
                Predicate<EVRELORObjectDTO> filter;
                if (_queryFilters.TryGetValue(type, out filter)) {
                    LoadFiltersBySubType(filters, type, filter);
                } else {
                    LoadFiltersBySubType(filters, type, (EVRELORObjectDTO o) => !o.ShouldBeHidden());
                }
            }

            return filters;
        }

        /// <summary>
        /// Recovers the subtypes by parsing the stored "type" strings back to ObjectSubtype. This
        /// works because _queryValues writes them from the enum's integer values. A type absent
        /// from _queryValues adds nothing.
        /// </summary>
        private void LoadFiltersBySubType(Dictionary<ObjectSubtype, Predicate<EVRELORObjectDTO>> filters, ClientObjectType clientType, Predicate<EVRELORObjectDTO> filter) {
            NameValueCollection allTypes = new NameValueCollection();
            if (_queryValues.TryGetValue(clientType, out allTypes)) {
                foreach (var type in allTypes.GetValues(TYPE_VALUE)) {
                    filters[(ObjectSubtype)int.Parse(type)] = filter;
                }
            }
        }

        /// <summary>
        /// Makes one library request for the whole environment rather than one per project. It
        /// drops inactive shortcuts unless includeInactive is set, then groups the rest by
        /// ProjectId.
        /// </summary>
        public async Task<Dictionary<ProjectDTO, List<LibraryShortcutDTO>>> GetPublishedLibraryContents(EnvironmentDTO envDTO, List<ProjectDTO> projectsDTOInEnvironment, CancellationToken cancelToken = default, bool includeInactive = false) {
            if (projectsDTOInEnvironment == null) {
                throw new ArgumentException("The project list cannot be null", nameof(projectsDTOInEnvironment));
            } else {
                var url = AdminRestServicesURI.GetLibrary;
                List<LibraryShortcutDTO> library = null;
                library = await _restService.GetAsync<List<LibraryShortcutDTO>>(envDTO, url, null, cancelToken);
                if (!includeInactive) {
                    library = library.Where(l => l.Active).ToList();
                }

                var resultsLookup = library.ToLookup(v => v.ProjectId);
                // Every listed project gets an entry, and it is empty when the project has no
                // shortcuts, because a lookup returns an empty sequence for a missing key.
                // Shortcuts belonging to unlisted projects are discarded, and a project listed
                // twice makes ToDictionary throw.
                Dictionary<ProjectDTO, List<LibraryShortcutDTO>> encapsulatedResults = projectsDTOInEnvironment.ToDictionary(p => p, p => resultsLookup[p.Id].ToList());

                return encapsulatedResults;
            }
        }

        /// <summary>
        /// Unlike GetProjects, a null environment raises ArgumentNullException here.
        /// </summary>
        public async Task<ApiStatusDTO> GetApiStatus(EnvironmentDTO envDTO, CancellationToken cancelToken = default) {
            if (envDTO == null) {
                throw new ArgumentNullException(nameof(envDTO));
            } else {
                return await _restService.GetAsync<ApiStatusDTO>(envDTO, AdminRestServicesURI.GetApiStatus, null, cancelToken);
            }
        }

        public async Task<UserInfoDTO> GetSessionUser(EnvironmentDTO envDTO, CancellationToken cancelToken = default) {
            envDTO.EnsureObjectNotNull(nameof(EnvironmentDTO));
            return await _restService.GetAsync<UserInfoDTO>(envDTO, AdminRestServicesURI.GetUserInfo, null, cancelToken);
        }

        /// <summary>
        /// Reads the response as a raw JSON token, then has ProcessJTokenResponse build the list,
        /// passing it the property name "services".
        /// </summary>
        public async Task<List<CertificateServiceDTO>> GetServiceCertificates(EnvironmentDTO envDTO, CancellationToken cancelToken = default) {
            envDTO.EnsureObjectNotNull(nameof(EnvironmentDTO));
            var response = await _restService.GetAsync<Newtonsoft.Json.Linq.JToken>(envDTO, AdminRestServicesURI.GetServiceCertificates, null, cancelToken);
            return _restService.ProcessJTokenResponse<List<CertificateServiceDTO>>(response, "services");
        }

        /// <summary>
        /// All three arguments and both ids are checked before any request is sent. The service id
        /// and the certificate id are passed, in that order, as the extra request arguments, and
        /// the response is returned as a string.
        /// </summary>
        public async Task<string> GetCertificateBinaryOfServiceById(EnvironmentDTO envDTO, TopologyServiceDTO serviceDTO, CertificateDTO certificateDTO, CancellationToken cancelToken = default) {
            envDTO.EnsureObjectNotNull(nameof(EnvironmentDTO));
            serviceDTO.EnsureObjectNotNull(nameof(TopologyServiceDTO));
            certificateDTO.EnsureObjectNotNull(nameof(CertificateDTO));

            if (string.IsNullOrEmpty(serviceDTO.CertificateServiceDTOID) || string.IsNullOrEmpty(certificateDTO.Id)) {
                throw new ArgumentNullException("The service ID, and certificate ID are required.");
            }

            var rawResult = await _restService.GetAsync<string>(envDTO, AdminRestServicesURI.GetCertificateBinaryOfServiceById, null, cancelToken, serviceDTO.CertificateServiceDTOID, certificateDTO.Id);
            return rawResult;
        }

        /// <summary>
        /// Uses the same raw-token pattern as GetServiceCertificates, with the property name
        /// "featureFlags".
        /// </summary>
        public async Task<List<FeatureFlagDTO>> GetFeatureFlags(EnvironmentDTO envDTO, CancellationToken cancelToken = default) {
            envDTO.EnsureObjectNotNull(nameof(EnvironmentDTO));
            var response = await _restService.GetAsync<Newtonsoft.Json.Linq.JToken>(envDTO, AdminRestServicesURI.GetFeatureFlags, null, cancelToken);
            return _restService.ProcessJTokenResponse<List<FeatureFlagDTO>>(response, "featureFlags");
        }
    }
}
