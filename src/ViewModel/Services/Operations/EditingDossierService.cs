/*
 * Reads and writes dossier content as binary strings, either from local files through the file
 * service or from the server through the API actions. Two dictionaries built at construction map
 * an object's exact runtime type to the matching typed overload, so the IWorkstationObject entry
 * points dispatch by type and reject anything unregistered. Typed methods first run a validation
 * helper that logs and throws on a missing project, environment, id or name, then read the
 * environment and project DTOs for the remote call. Server reads turn cancellation into a null
 * result, while other failures are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Workstation.Utils;
using Workstation.Model.Services;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Model.Domain.Local;
using System.Threading;
using Workstation.Utils.Extensions;

namespace Workstation.ViewModel.Services.Operations
{
    /// <summary>
    /// Editing dossier logic service. Do get and set operation
    /// to return the dossier or dossier related file.
    /// </summary>
    public class EditingDossierService : IEditingDossierService
    {
        /// <summary>
        /// Static, so every construction reassigns the one logger shared by all instances.
        /// </summary>
        private static ILog _logger;
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly IMSTRFileService _evrelorFileService;

        /// <summary>
        /// Keys are compared with GetType(), so only the exact registered types dispatch; a
        /// subclass of a listed type is not matched.
        /// </summary>
        private Dictionary<Type, Func<IWorkstationObject, CancellationToken, Task<string>>> _getBinaryFuncDictionary;
        private Dictionary<Type, Func<IWorkstationObject, string, Task<IWorkstationObject>>> _saveBinaryFuncDictionary;

        /// <summary>
        /// Editing dossier logic service. Do get and set operation
        /// to return the dossier or dossier related file.
        /// </summary>        
        public EditingDossierService(IAPIDataServiceActions apiServiceActions, IMSTRFileService evrelorFileService)
        {
            // The logger is named after the runtime type, so a subclass logs under its own name.
            _logger = LogManager.GetLogger(GetType().FullName);
            _apiServiceActions = apiServiceActions;
            _evrelorFileService = evrelorFileService;

            // Both dispatch tables must exist before any GetBinary or SaveDossierBinary call,
            // which is why they are built in the constructor.
            InitialDictionary();
        }

        private void InitialDictionary()
        {
            // RestObject and RestDataset both go to the list overload wrapped in a one-item list,
            // so a single object is fetched through the same request used for many.
            _getBinaryFuncDictionary = new Dictionary<Type, Func<IWorkstationObject, CancellationToken, Task<string>>>()
            {
                {typeof(LocalFileInfo), async (IWorkstationObject workstationObj, CancellationToken token) => await GetBinary(workstationObj as LocalFileInfo, token) },
                {typeof(RestDossier), async (IWorkstationObject workstationObj, CancellationToken token) => await GetBinary(workstationObj as RestDossier, token) },
                {typeof(RestObject), async (IWorkstationObject workstationObj, CancellationToken token) => await GetBinary(new List<RestObject> { (workstationObj as RestObject) }, token) },
                {typeof(RestDataset), async (IWorkstationObject workstationObj, CancellationToken token) => await GetBinary(new List<RestObject> { (workstationObj as RestObject) }, token) }
            };

            // Only LocalFileInfo and RestDossier are registered, so saving a plain RestObject or
            // RestDataset is refused; the dossier is handed on as its RestObject base.
            _saveBinaryFuncDictionary = new Dictionary<Type, Func<IWorkstationObject, string, Task<IWorkstationObject>>>()
            {
                {typeof(LocalFileInfo), async (IWorkstationObject workstationObj, string binary) => await SaveFileBinary(workstationObj as LocalFileInfo, binary) },
                {typeof(RestDossier), async (IWorkstationObject workstationObj, string binary) => await SaveRestObjectBinary(workstationObj as RestObject, binary)}
            };
        }

        /// <summary>
        /// Get the binary of dossier object.
        /// </summary>
        /// <param name="workstationObject">The dossier WSO.</param>
        /// <param name="cancelToken">The task cancel token.</param>
        /// <returns>The binary string of dossier object.</returns>
        public async Task<string> GetBinary(IWorkstationObject workstationObject, CancellationToken cancelToken = default(CancellationToken))
        {
            // A null object yields null instead of an error, while a non-null object of an
            // unregistered type throws.
            if (workstationObject != null)
            {
                var workstationObjType = workstationObject.GetType();
                if (_getBinaryFuncDictionary.ContainsKey(workstationObjType))
                {
                    // The cancel token is passed on to whichever overload is chosen.
                    return await _getBinaryFuncDictionary[workstationObjType](workstationObject, cancelToken);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("workstationObject", $"Can't get the binary for the special type {workstationObjType.FullName}.");
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Download the dossier from Intelligence Server.
        /// </summary>
        /// <param name="restDossier"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<string> GetBinary(RestDossier restDossier, CancellationToken cancelToken = default(CancellationToken))
        {
            // argument validations
            EnsureRestObjectValidation(restDossier);

            // These are read only after validation has passed.
            var restProject = restDossier.Project;
            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;
            var dossierId = restDossier.Id;

            // Validation runs before the try, so its exceptions bypass the logging catch below.
            try
            {
                // call the remote action to get file
                return await _apiServiceActions.GetDashboardBinary(envDTO, projectDTO, dossierId, cancelToken);
            }
            catch (OperationCanceledException)
            {
                // cancel the logic
                _logger.Debug("Operation is canceled");
                // Cancellation becomes a null binary, so callers must treat null as cancelled
                // rather than failed.
                return null;
            }
            catch (Exception ex)
            {
                _logger.Error($"Try to get dashboard({dossierId}) from Env({envDTO?.ToString()}) and Project({projectDTO?.ToString()}) failed.", ex);
                // throw; rethrows with the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Get the binary string of a local file.
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<string> GetBinary(LocalFileInfo localFile, CancellationToken cancelToken = default(CancellationToken))
        {
            // Validation sits inside the try, so its exceptions are also logged by the catch
            // before being rethrown.
            try
            {
                //// parameter check
                EnsureLocalFileValidation(localFile);

                return await _evrelorFileService.GetBinaryString(localFile);
            }
            catch (Exception ex)
            {
                _logger.Error($"Get file binary from {localFile?.Name} failed. {ex.Message}.", ex);
                throw;
            }
        }

        /// <summary>
        /// Get the binary string of rest objects datasets.
        /// </summary>
        /// <param name="dataSources"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public async Task<string> GetBinary(List<RestObject> dataSources, CancellationToken cancelToken = default(CancellationToken))
        {
            // ensure the datasets valid
            if (dataSources.IsEmpty())
            {
                // Raised when IsEmpty reports no entries, before any item is inspected.
                throw new ArgumentNullException("dataSources");
            }

            // Project and environment come from the first non-null entry only; if every entry is
            // null, validation below throws ArgumentNullException.
            var dataSource = dataSources.FirstOrDefault(d => d != null);

            // ensure the data source is valid.
            EnsureRestObjectValidation(dataSource);

            var restProject = dataSource.Project;
            var projectDTO = restProject.ProjectDTO;
            var envDTO = restProject.EnvironmentDTO;
            // Ids are gathered from all entries, skipping null entries and ids the filter treats
            // as empty; for [null, A, B] the request uses A's project and the ids of A and B,
            // assuming both are set.
            var datasetIds = dataSources.Select(o => o?.Id).Where(s => !s.IsNullOrEmpty()).ToList();

            try
            {
                // call the remote action to get file
                return await _apiServiceActions.GetDatasetBinary(envDTO, projectDTO, datasetIds, cancelToken);
            }
            catch (OperationCanceledException)
            {
                // cancel the logic
                _logger.Debug("Operation is canceled");
                // As with dossiers, cancellation returns null rather than throwing.
                return null;
            }
            catch (Exception ex)
            {
                _logger.Error($"Try to get binary from Env({envDTO?.ToString()}) and Project({projectDTO?.ToString()}) failed.", ex);
                throw;
            }
        }

        /// <summary>
        /// Get the publish information of a rest object.
        /// </summary>
        /// <param name="restObject"></param>
        /// <returns></returns>
        public async Task<string> GetPublishInfo(RestObject restObject)
        {
            // Every failure, validation included, is logged and turned into a null result, so
            // callers cannot tell a bad object from a server error.
            try
            {
                EnsureRestObjectValidation(restObject);

                var restProject = restObject.Project;
                var envDTO = restProject.EnvironmentDTO;
                var projectDTO = restProject.ProjectDTO;
                var publishInfo = await _apiServiceActions.GetPublishInformation(envDTO, projectDTO, restObject.Id);

                // A null publish response also gives null; otherwise GetShareLink gets the
                // environment's DossierServerURL and the project id.
                return publishInfo?.GetShareLink(envDTO?.DossierServerURL, restProject?.Id);
            }
            catch (Exception ex)
            {
                string warning = string.Format(Constants.GET_PUBLISHINFO_FAILED, restObject?.Name);
                _logger.Error(warning, ex);

                return null;
            }
        }
        
        /// <summary>
        /// Save binary to the specified dossierObject.
        /// </summary>
        /// <param name="dossierObject">Save the dossier to the specified dossierObject.</param>
        /// <param name="binary">Save the binary data.</param>
        /// <returns></returns>
        public async Task<IWorkstationObject> SaveDossierBinary(IWorkstationObject dossierObject, string binary)
        {
            //// arguments validation
            if (string.IsNullOrEmpty(binary))
            {
                // An empty string is rejected the same way as null, and binary is checked before
                // the object, so with both bad the error names binary.
                throw new ArgumentNullException(nameof(binary));
            }

            if (dossierObject == null)
            {
                throw new ArgumentNullException(nameof(dossierObject));
            }

            // Same exact-type lookup as GetBinary, but an unregistered type throws
            // ArgumentException here rather than ArgumentOutOfRangeException.
            var dossierObjType = dossierObject.GetType();
            if (_saveBinaryFuncDictionary.ContainsKey(dossierObjType))
            {
                return await _saveBinaryFuncDictionary[dossierObjType](dossierObject, binary);
            }
            else
            {
                throw new ArgumentException($"Type({dossierObjType.FullName}) isn't supported to save binary", "dossierObject");
            }
        }

        /// <summary>
        /// Save binary to the localfile.
        /// </summary>
        /// <param name="localFile">The localfile info.</param>
        /// <param name="binary">The binary data.</param>
        /// <returns></returns>
        public async Task<IWorkstationObject> SaveFileBinary(LocalFileInfo localFile, string binary)
        {
            // Validation throws before any write when the file is null or has no name.
            EnsureLocalFileValidation(localFile);

            var path = localFile.Location;
            // Overwrites any file already at Location; the object returned is whatever the file
            // service produces for that path.
            return await _evrelorFileService.SaveBinaryString(path, binary, overwrite:true);
        }

        /// <summary>
        /// Save binary to remote dashboard api.
        /// </summary>
        /// <param name="restObject">The rest dossier.</param>
        /// <param name="binary">The binary data.</param>
        /// <param name="cancelToken">The task cancel token.</param>
        /// <returns></returns>
        public async Task<IWorkstationObject> SaveRestObjectBinary(RestObject restObject, string binary, CancellationToken cancelToken = default(CancellationToken))
        {
            EnsureRestObjectValidation(restObject);

            var restProject = restObject.Project;
            var env = restProject.EnvironmentDTO;
            var projectDTO = restProject.ProjectDTO;
            // The save call takes this parent folder plus the object's current name and
            // description.
            IContainerDTO parentFolder = await restObject.GetParentDTO(_apiServiceActions);
            
            var result = await _apiServiceActions.SaveDashboardBinary(env, restProject.ProjectDTO, parentFolder, restObject.Name, restObject.Description, binary);
            // The passed-in object is updated with the server's result and returned itself, so
            // callers holding it see the new DTO.
            restObject.EVRELORObjectDTO = result;

            return restObject;
        }

        #region Utility functions
        /// <summary>
        /// Checks run in the order null, project DTO, environment DTO, id; the first failure is
        /// logged (except null) and raised, so later fields are not examined.
        /// </summary>
        private void EnsureRestObjectValidation(RestObject restObject)
        {
            if (restObject == null)
            {
                throw new ArgumentNullException(nameof(restObject));
            }

            var project = restObject?.Project;
            var projectDTO = project?.ProjectDTO;
            if (projectDTO == null)
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null project.");
            if (projectDTO == null)
                throw new ArgumentException("Ensure failed because the project property of rest object isn't valid rest project.");

            // The environment is reached through project.Environment here, while callers read
            // project.EnvironmentDTO after validation.
            var envDTO = project.Environment?.EnvironmentDTO;
            if (envDTO == null)
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null env.");
            if (envDTO == null)
                throw new ArgumentException("Ensure failed because the environment property of rest object isn't valid rest environment.");

            if (string.IsNullOrEmpty(restObject.Id))
                _logger.Error($"Invalid input. Ensure RestObject({restObject.Name}) validation failed because of null id.");
            if (string.IsNullOrEmpty(restObject.Id))
                throw new ArgumentException("Ensure failed because the id property of rest object is invalid.");
        }

        /// <summary>
        /// A null file throws ArgumentNullException; an empty Name is logged with the file's
        /// Location and raised as ArgumentException.
        /// </summary>
        private void EnsureLocalFileValidation(LocalFileInfo localFile)
        {
            if(localFile == null)
            {
                throw new ArgumentNullException("localFile");
            }

            if (string.IsNullOrEmpty(localFile.Name))
                _logger.Error($"Invalid input. Ensure localFile({localFile.Location}) validation failed because of null name.");
            if (string.IsNullOrEmpty(localFile.Name))
                throw new ArgumentException("Ensure failed because the name property of local file is invalid.");
        }
        #endregion
    }
}
