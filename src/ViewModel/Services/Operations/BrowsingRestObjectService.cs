/*
 * Carries out user actions on server objects: delete, move, rename, paste copies, create folders,
 * save to a local file and remove library shortcuts. Each action calls the REST action and lookup
 * services, then announces the finished change as a DataObjectOperation on the messenger so
 * listeners can update. In delete, move and paste, a failing item opens a message box that lets
 * the user skip it or stop the batch, while rename gathers every error into a single message. The
 * class also loads content: folder listings, the local project's files, and lists of datasets,
 * documents, reports, dossiers, HyperCards, objects and library shortcuts, with one task per
 * project or environment running at the same time. FindParentContainer reuses the folder loader to
 * walk an object's ancestor chain, refreshing cached children on the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Rest;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Model.Services;
using Workstation.Model.Services.Local;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.RestServer;
using Workstation.Utils;
using Workstation.Utils.Extensions;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Services.Operations
{
    /// <summary>
    /// Holds no per-operation state: each public method works only on its arguments and the
    /// injected services, and every notification and message-box request goes through
    /// _localMessenger.
    /// </summary>
    public class BrowsingRestObjectService : IBrowsingRestObjectService
    {
        /// <summary>
        /// Page size passed to RestObjectLoadHelper for every paged list call made by
        /// PerformCallPerPage.
        /// </summary>
        private const int ITEMS_PER_PAGE = 200;
        /// <summary>
        /// Static, so all instances share one logger, and each constructor call reassigns it with a
        /// logger named after the runtime type.
        /// </summary>
        private static ILog _logger;
        private readonly IAPIDataServiceLookups _apiServiceLookup;
        private readonly IAPIDataServiceActions _apiServiceActions;
        private readonly IMSTRFileService _evrelorFileService;
        private readonly IEditingDossierService _editingDossierService;
        private readonly ILocalizedConstantsService _localizedConstantsService;
        // ReSharper disable once InconsistentNaming
        private GalaSoft.MvvmLight.Messaging.IMessenger _localMessenger;

        public BrowsingRestObjectService(IAPIDataServiceLookups apiServiceLookup,
            IAPIDataServiceActions apiServiceActions, IMSTRFileService evrelorFileService,
            IEditingDossierService editingDossierService, ILocalizedConstantsService localizedConstantsService,
            IMessenger messengerToUse = null)
        {
            // When no messenger is given, the application-wide MvvmLight default messenger is
            // used, so recipients registered on it receive this service's messages.
            if (messengerToUse != null)
            {
                _localMessenger = messengerToUse;
            }
            else
            {
                _localMessenger = Messenger.Default;
            }

            _logger = LogManager.GetLogger(GetType().FullName);
            _apiServiceLookup = apiServiceLookup;
            _apiServiceActions = apiServiceActions;
            _evrelorFileService = evrelorFileService;
            _editingDossierService = editingDossierService;
            _localizedConstantsService = localizedConstantsService;
        }

        /// <summary>
        /// Deletes objects one at a time in input order and returns the ones the server did not
        /// report as errors, or null for empty input. Each deleted object is detached from its
        /// parent node at once. If a failure is followed by Cancel or OK, the loop stops, yet the
        /// objects already deleted are still announced and returned.
        /// </summary>
        public async Task<List<IWorkstationObject>> DeleteRestObjects(IEnumerable<RestObject> objectsToDelete, string windowToken)
        {
            if (objectsToDelete.IsEmpty())
            {
                _logger.Warn("There is no selected objects to delete, cancel delete operation!");
                return null;
            }
            var newDataObjects = new List<IWorkstationObject>(objectsToDelete.Count());
            // Remembered so that the dialog for a failure on the last item offers only OK, because
            // no later item remains to skip to.
            var lastObject = objectsToDelete.LastOrDefault();
            foreach (var restObject in objectsToDelete)
            {
                // An object without a project cannot be addressed on the server, so it is passed
                // over silently and left out of the result.
                if (restObject?.Project == null) continue;
                var errorInfo = string.Empty;
                try
                {
                    RestStatusResponse responseStatus = await DoDeleteRestObjectFromServer(restObject);
                    // A null response counts as success. Only an explicit Error status, or an
                    // exception thrown by the call, leads to the error dialog.
                    if (responseStatus == null || responseStatus.Status != RestStatus.Error)
                    {
                        newDataObjects.Add(restObject);
                        restObject.RemoveFromParentNode();
                        continue;
                    }
                    errorInfo = responseStatus.Message;
                }
                catch (Exception ex)
                {
                    errorInfo = ex.Message;
                }

                var errorMsg = string.Format(_localizedConstantsService.DELETE_OBJECT_FAILED, restObject?.Name);
                // Items are matched by UniqueId. For example, with three objects, failures on the
                // first or second get Skip/Cancel and a failure on the third gets OK.
                var mboResult = restObject?.UniqueId == lastObject?.UniqueId
                    ? WorkstationMessageBoxButton.OK
                    : WorkstationMessageBoxButton.SkipCancel;
                // Turns the callback-based message box into something the loop can await.
                // TrySetResult keeps any repeated callback from throwing.
                var callBackTask = new TaskCompletionSource<WorkstationMessageBoxResult>();
                MessageBoxHelpers.PopupErrorMessage(result => callBackTask.TrySetResult(result), errorMsg, mboResult, errorInfo, windowToken, _localMessenger);
                var messageBoxResult = await callBackTask.Task;
                // Only Skip goes on to the next object. Any other result ends the batch, and the
                // objects deleted before it stay deleted.
                if (messageBoxResult != WorkstationMessageBoxResult.Skip)
                {
                    break;
                }
            }

            if (newDataObjects.Count > 0)
            {
                // The smart folder and the expected parent node are taken from the first deleted
                // object only, so listeners treat the whole batch as coming from that object's
                // location.
                var mea = new DataObjectOperation(WorkStationObjectAction.Delete)
                {
                    SourceList = newDataObjects,
                    ExpectedSmartFolder = newDataObjects.First().ValidSmartFolder(),
                    ExpectedParentBrowsingNode = (newDataObjects.First() as RestObject)?.ParentDataObject
                };
                // The empty-string token means only recipients registered with that same token
                // receive the operation.
                _localMessenger.Send(mea, string.Empty);
            }

            return newDataObjects;
        }

        /// <summary>
        /// Assumes restObject.Project is not null, which DeleteRestObjects checks before calling.
        /// </summary>
        private async Task<RestStatusResponse> DoDeleteRestObjectFromServer(RestObject restObject)
        {
            var projectDataObject = restObject.Project;
            return await _apiServiceActions.DeleteEVRELORObject(projectDataObject.EnvironmentDTO, projectDataObject.ProjectDTO, restObject.EVRELORObjectDTO);
        }

        /// <summary>
        /// Moves each object into targetContainer on the server and returns new local objects built
        /// for the target. Empty input or a null target returns null. Objects already in the target
        /// and null entries are passed over without a dialog, and a failure asks whether to skip it
        /// or stop, as in DeleteRestObjects.
        /// </summary>
        public async Task<List<IWorkstationObject>> MoveRestObjectToAnotherFolder(IEnumerable<RestObject> objectsToMove,
            IRestContainer targetContainer, string windowToken)
        {
            if (objectsToMove.IsEmpty())
            {
                _logger.Warn("There is no selected objects to move, cancel move to operation!");
                return null;
            }

            if (targetContainer == null)
            {
                _logger.Fatal("Target container should not be null! It's wrong in saveFileDialog's callback!");
                return null;
            }

            var targetContainerDTO = targetContainer.ContainerDTO;
            var deletedItems = new List<IWorkstationObject>(objectsToMove.Count());
            var pastedItems = new List<IWorkstationObject>(objectsToMove.Count());
            var lastObject = objectsToMove.LastOrDefault();
            foreach (var dataObject in objectsToMove)
            {
                // Equals against the current parent skips objects that would not change location,
                // so no server call is made for them.
                if (dataObject == null || targetContainer.Equals(dataObject.ParentDataObject))
                {
                    continue;
                }

                try
                {
                    var projectDataObject = dataObject.Project;
                    // Stops a container from being moved into itself. Such an item is neither
                    // moved nor reported.
                    if (targetContainer.UniqueId != dataObject.UniqueId)
                    {
                        await _apiServiceActions.MoveEVRELORObject(projectDataObject?.EnvironmentDTO,
                            projectDataObject?.ProjectDTO, targetContainerDTO, dataObject.EVRELORObjectDTO);
                        deletedItems.Add(dataObject);
                        // A fresh object is built from the existing DTO with the target as parent.
                        // The moved original goes to deletedItems so listeners can remove it from
                        // its old place.
                        pastedItems.Add(dataObject.EVRELORObjectDTO.Create(projectDataObject, targetContainer));
                    }
                }
                catch (Exception ex)
                {
                    var errorMsg = string.Format(_localizedConstantsService.MOVE_OBJECT_FAILED, dataObject.Name, targetContainer?.Name);
                    var mboResult = dataObject?.UniqueId == lastObject?.UniqueId
                        ? WorkstationMessageBoxButton.OK
                        : WorkstationMessageBoxButton.SkipCancel;
                    var callBackTask = new TaskCompletionSource<WorkstationMessageBoxResult>();
                    MessageBoxHelpers.PopupErrorMessage(result => callBackTask.TrySetResult(result), errorMsg, mboResult, ex.Message, windowToken, _localMessenger);
                    var messageBoxResult = await callBackTask.Task;
                    if (messageBoxResult != WorkstationMessageBoxResult.Skip)
                    {
                        break;
                    }
                }
            }
            // The new objects are added to the target's cached children before the notification
            // goes out. deletedItems and pastedItems are filled together, so checking one count
            // covers both.
            if (deletedItems.Count > 0)
            {
                targetContainer.Children.AddRange(pastedItems);
                var doe = new DataObjectOperation(WorkStationObjectAction.MoveTo)
                {
                    SourceList = deletedItems,
                    TargetList = pastedItems,
                    ExpectedSmartFolder = deletedItems.First().ValidSmartFolder(),
                    ExpectedParentBrowsingNode = (deletedItems.First() as RestObject)?.ParentDataObject
                };
                _localMessenger.Send(doe, string.Empty);
            }

            return pastedItems;
        }

        /// <summary>
        /// Renames each object to renameToText, numbering later ones so the names differ, and
        /// returns the renamed objects. Failures do not stop the loop: they are collected, shown in
        /// one message box and handed to failedItemsCallback. Empty input returns null.
        /// </summary>
        public async Task<List<IWorkstationObject>> RenameRestObjects(IEnumerable<RestObject> objectsToRename, string renameToText,
            Action<List<IWorkstationObject>> failedItemsCallback, string windowToken)
        {
            if (objectsToRename.IsEmpty())
            {
                _logger.Warn("There is no selected objects to rename, cancel rename operation!");
                return null;
            }

            var originalObjectList = new List<IWorkstationObject>(objectsToRename.Count());
            var targetObjectList = new List<IWorkstationObject>(objectsToRename.Count());
            var failedObjectList = new List<IWorkstationObject>(objectsToRename.Count());
            var exceptionInfos = string.Empty;
            foreach (var restObject in objectsToRename)
            {
                // The suffix counts successful renames so far. Renaming three objects to "Sales"
                // gives "Sales", "Sales (1)" and "Sales (2)". If the first rename fails, the count
                // stays 0, so the next object tries plain "Sales" again.
                var renameText = originalObjectList.Count > 0
                    ? $"{renameToText} ({originalObjectList.Count})"
                    : renameToText;

                // An object that already has the target name is skipped without counting, so the
                // next object is offered the same name.
                if (restObject.Name.Equals(renameText))
                {
                    continue;
                }

                var originalNode = restObject;
                var projectDataObject = originalNode.Project;
                // Built with Create before DoRenameRestObject changes restObject's Name and DTO.
                // This gives the notification a source entry that describes the object as it was
                // before the rename.
                var originalObject = originalNode.EVRELORObjectDTO.Create(projectDataObject, originalNode.ParentDataObject);
                try
                {
                    var renamedWorkstationObject = await DoRenameRestObject(projectDataObject, originalNode, renameText);
                    originalObjectList.Add(originalObject);
                    targetObjectList.Add(renamedWorkstationObject);
                }
                catch (Exception ex)
                {
                    failedObjectList.Add(restObject);
                    // Passes the new failure count as the number, so the combined text is numbered
                    // only once there are at least two failures.
                    exceptionInfos = GenerateFailedErrorInformation(ex.Message, failedObjectList.Count, exceptionInfos);
                    _logger.Error("Do rename workstation data object failed.", ex);
                }
            }

            // SourceList and TargetList are filled together, so entry n of the old objects matches
            // entry n of the renamed ones.
            if (targetObjectList.Count > 0)
            {
                var doe = new DataObjectOperation(WorkStationObjectAction.Rename)
                {
                    SourceList = originalObjectList,
                    TargetList = targetObjectList,
                    ExpectedSmartFolder = targetObjectList.First().ValidSmartFolder(),
                    ExpectedParentBrowsingNode = (targetObjectList.First() as RestObject)?.ParentDataObject
                };
                _localMessenger.Send(doe, string.Empty);
            }
            if (failedObjectList.Count > 0)
            {
                // The same exceptionInfos text goes to the log and, as additional information, to
                // the user's message box.
                _logger.Error($"{_localizedConstantsService.RENAME_OBJECT_FAILED} Errors:{exceptionInfos}");
                var createMBMsg = new CreateMessageBoxMessage(windowToken, _localizedConstantsService.RENAME_OBJECT_FAILED,
                    _localizedConstantsService.ERROR_CAPTION, WorkstationMessageBoxButton.OK, MessageBoxImage.Error,
                    WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
                {
                    AdditionalInformation = exceptionInfos
                };
                _localMessenger.Send(createMBMsg);
                // Called only after the message box request has been sent, and only when at least
                // one rename failed.
                failedItemsCallback?.Invoke(failedObjectList);
            }
            return targetObjectList;
        }

        /// <summary>
        /// Builds a numbered error list step by step. With messages A, B and C: index 1 returns
        /// "A", index 2 returns "1. A\n2. B", and index 3 returns "1. A\n2. B\n3. C". The first
        /// message is numbered only when the second one arrives.
        /// </summary>
        private static string GenerateFailedErrorInformation(string errorMsg, int index, string originalErrorInformation)
        {
            if (index > 2)
            {
                return $"{originalErrorInformation}\n{index}. {errorMsg}";
            }
            if (index == 2)
            {
                return $"1. {originalErrorInformation}\n{index}. {errorMsg}";
            }
            return errorMsg;
        }

        /// <summary>
        /// The local name is set before the server call, so the node shows the new name during the
        /// request. On any exception the old name is put back and the error is thrown again, so
        /// RenameRestObjects can count the failure.
        /// </summary>
        private async Task<IWorkstationObject> DoRenameRestObject(RestProject projectDataObject, RestObject restObject, string renameToName)
        {
            var environmentDTO = projectDataObject.EnvironmentDTO;
            var projectDTO = projectDataObject.ProjectDTO;
            var evrelorObjectDto = restObject.EVRELORObjectDTO;
            var originalText = restObject.Name;
            try
            {
                restObject.Name = renameToName;
                evrelorObjectDto = await _apiServiceActions.RenameEVRELORObject(environmentDTO, projectDTO, evrelorObjectDto, renameToName);
                // Keeps the DTO returned by the server in place of the one sent, so later calls
                // use the server's current state of the object.
                restObject.EVRELORObjectDTO = evrelorObjectDto;
                return restObject;
            }
            catch (Exception ex)
            {
                restObject.Name = originalText;
                var info = $"Rename {originalText} to {renameToName} failed.";
                _logger.Error(info, ex);
                throw;
            }
        }
        
        /// <summary>
        /// Creates a server-side copy of each source object inside targetContainer and returns the
        /// new local objects. Empty input returns null. A failure asks whether to skip it or stop,
        /// as in the other batch operations.
        /// </summary>
        public async Task<List<IWorkstationObject>> PasteRestObjects(IEnumerable<RestObject> sourceObjects, IRestContainer targetContainer, string windowToken)
        {
            if (sourceObjects.IsEmpty())
            {
                _logger.Warn("There is no source objects to paste, cancel paste operation!");
                return null;
            }
            var newDataObjects = new List<IWorkstationObject>(sourceObjects.Count());
            var lastObject = sourceObjects.LastOrDefault();
            foreach (var sourceObject in sourceObjects)
            {
                try
                {
                    var projectDataObject = sourceObject?.Project;
                    // Null-conditional access passes nulls on to CreateCopyEVRELORObject instead
                    // of throwing here. Any error the call raises is handled by the dialog below.
                    var result = await _apiServiceActions.CreateCopyEVRELORObject(projectDataObject?.EnvironmentDTO, projectDataObject?.ProjectDTO, targetContainer?.ContainerDTO, sourceObject?.EVRELORObjectDTO);
                    var newDataObject = result.Create(projectDataObject, targetContainer);
                    newDataObjects.Add(newDataObject);
                }
                catch (Exception ex)
                {
                    var errorMsg = string.Format(_localizedConstantsService.PASTE_OBJECT_FAILED, sourceObject?.Name);
                    var mboResult = sourceObject?.UniqueId == lastObject?.UniqueId
                        ? WorkstationMessageBoxButton.OK
                        : WorkstationMessageBoxButton.SkipCancel;
                    var callBackTask = new TaskCompletionSource<WorkstationMessageBoxResult>();
                    MessageBoxHelpers.PopupErrorMessage(result => callBackTask.TrySetResult(result), errorMsg, mboResult, ex.Message, windowToken, _localMessenger);
                    var messageBoxResult = await callBackTask.Task;
                    if (messageBoxResult != WorkstationMessageBoxResult.Skip)
                    {
                        break;
                    }
                }
            }
            if (newDataObjects.Count > 0)
            {
                // SourceList carries every source object passed in, including any whose copy
                // failed or was never tried, while TargetList has only the copies created. The
                // target container is the expected parent, and unlike the other operations no
                // smart folder is set.
                var doe = new DataObjectOperation(WorkStationObjectAction.Paste)
                {
                    SourceList = sourceObjects.Cast<IWorkstationObject>().ToList(),
                    TargetList = newDataObjects,
                    ExpectedParentBrowsingNode = targetContainer
                };
                _localMessenger.Send(doe, string.Empty);
            }
            return newDataObjects;
        }

        /// <summary>
        /// Creates a folder with a free default name under parentRestContainer and returns it, or
        /// null after a warning or an error message. Only RestFolder parents are accepted; any
        /// other container type gets a message naming its runtime type.
        /// </summary>
        public async Task<RestFolder> CreateEmptyFolder(IRestContainer parentRestContainer, string windowToken)
        {
            if (parentRestContainer == null)
            {
                _logger.Warn("Try to create empty folder when no parent browsing node. Skip this.");
                return null;
            }

            if (!(parentRestContainer is RestFolder))
            {
                var warningInfo = string.Format(_localizedConstantsService.FOLDER_CREATION_NOT_SUPPORTED, parentRestContainer.GetType().FullName);
                _logger.Warn(warningInfo);
                _localMessenger.Send(new CreateMessageBoxMessage(windowToken, warningInfo, null, WorkstationMessageBoxButton.OK, MessageBoxImage.Error,
                    WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK));
                return null;
            }

            var parentFolderNode = parentRestContainer as RestFolder;
            var parentProject = parentFolderNode.Project;
            var projectDTO = parentProject.ProjectDTO;
            var environmentDTO = parentProject.EnvironmentDTO;
            // The free name is worked out from the cached children only. A name taken on the
            // server but not yet loaded locally is not detected here.
            var newFolderName = GenerateDefaultFolderName(parentFolderNode);
            RestFolder newFolderDataObject;
            try
            {
                var newFolderDTO = await _apiServiceActions.CreateNewFolder(environmentDTO, projectDTO, parentFolderNode.EVRELORObjectDTO as FolderDTO, newFolderName, string.Empty);
                newFolderDataObject = newFolderDTO.Create(parentFolderNode.Project, parentFolderNode) as RestFolder;
            }
            catch (Exception ex)
            {
                var errInfo = string.Format(_localizedConstantsService.FOLDER_CREATION_FAILED, parentFolderNode.Name);
                _logger.Error(errInfo, ex);
                var createMBMsg = new CreateMessageBoxMessage(windowToken, errInfo, _localizedConstantsService.ERROR_CAPTION,
                    WorkstationMessageBoxButton.OK,
                    MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
                {
                    AdditionalInformation = ex.Message,
                };
                _localMessenger.Send(createMBMsg);
                return null;
            }

            // Sent only on success, with SmartFolder.Folder fixed as the smart folder and the new
            // folder as the only target.
            var doe = new DataObjectOperation(WorkStationObjectAction.NewFolder)
            {
                TargetList = new List<IWorkstationObject> { newFolderDataObject },
                ExpectedSmartFolder = SmartFolder.Folder,
                ExpectedParentBrowsingNode = parentRestContainer
            };
            _localMessenger.Send(doe, string.Empty);
            return newFolderDataObject;
        }

        /// <summary>
        /// Tries the localized default-name format with 1, 2, 3 and so on until no child has that
        /// name, ignoring case. If the names formatted with 1 and 2 already exist, the result is
        /// the name formatted with 3. A null container or child list returns the name for 1.
        /// </summary>
        private string GenerateDefaultFolderName(IWorkstationContainer parentContainer)
        {
            var i = 1;
            var defaultName = string.Format(_localizedConstantsService.NEWFOLDER_DEFAULT_NAME, i);
            if (parentContainer != null && parentContainer.Children != null)
            {
                while (parentContainer.Children.Exists(p =>
                    p.Name.ToLower().Equals(defaultName.ToLower())))
                {
                    defaultName = string.Format(_localizedConstantsService.NEWFOLDER_DEFAULT_NAME, ++i);
                }
            }

            return defaultName;
        }

        /// <summary>
        /// Lists the local machine's files on a thread-pool thread and makes them the local
        /// project's children. The token only stops the work from starting; if it is already
        /// cancelled, the await throws and Children is left as it was. The file service gets
        /// partialResultCallBack to report early results.
        /// </summary>
        public async Task<List<IWorkstationObject>> FetchContentOfLocalProject(LocalProject localProjectDataObject, CancellationToken token,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack = null)
        {
            var newDataObjects = new List<IWorkstationObject>();
            await Task.Run(() =>
            {
                newDataObjects = _evrelorFileService.GetFilesFromLocalMachine(partialResultCallBack).ToList<IWorkstationObject>();
            }, token);
            localProjectDataObject.Children = newDataObjects;
            return newDataObjects;
        }

        /// <summary>
        /// Lists a container's direct contents as new RestObjects whose parent is that container,
        /// or null if the token was cancelled by the time the list was built. Failures of the main
        /// lookup are logged and thrown again. Cached children are not changed here; callers such
        /// as FindParentContainer assign the result themselves.
        /// </summary>
        public async Task<List<IWorkstationObject>> FetchContentOfRestContainer(IRestContainer restContainer, CancellationToken token = default(CancellationToken))
        {
            var folderProjectDataObject = restContainer?.Project as RestProject;
            // Only a RestFolder has an id here. For other containers, such as the project itself,
            // containerId is null and the root listing is requested.
            var containerId = (restContainer as RestFolder)?.Id;
            List<EVRELORObjectDTO> browsingFolderDTOs;
            try
            {
                if (restContainer is RestMyPersonalObjectFolder)
                {
                    browsingFolderDTOs = await _apiServiceLookup.GetMyPersonalObjectsFolderContents(folderProjectDataObject.EnvironmentDTO, folderProjectDataObject.ProjectDTO, token);
                }
                else
                {
                    browsingFolderDTOs = await _apiServiceLookup.GetFolderContents(folderProjectDataObject.EnvironmentDTO, folderProjectDataObject.ProjectDTO, containerId, token);
                    // For a root listing, the user's personal objects folder is added as an extra
                    // entry, with a localized name and the MyPersonalObjectsFolder subtype, so it
                    // can be browsed like a normal folder.
                    if (string.IsNullOrEmpty(containerId))
                    {
                        try
                        {
                            var myPersonalFolderInfo = await _apiServiceActions.GetFolderInformationByFolderType<FolderDTO>(folderProjectDataObject.EnvironmentDTO, folderProjectDataObject.ProjectDTO, FolderType.MyPersonalObjectsFolder, token);
                            var myPersonalFolderDTO = myPersonalFolderInfo?.Instance;
                            if (myPersonalFolderDTO != null)
                            {
                                myPersonalFolderDTO.Name = _localizedConstantsService.MY_PERSONAL_OBJECTS_FOLDER;
                                myPersonalFolderDTO.Subtype = ObjectSubtype.MyPersonalObjectsFolder;
                                browsingFolderDTOs.Add(myPersonalFolderDTO);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure to find the personal folder is only logged, and the root
                            // listing is still returned without it.
                            _logger.Error($"Couldn't find folder '{_localizedConstantsService.MY_PERSONAL_OBJECTS_FOLDER}' for user '{folderProjectDataObject.EnvironmentDTO.UserName}' in project '{folderProjectDataObject.ProjectDTO.Name}'", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Get contents from container({0}) failed", ex, restContainer?.Id?.ToString());
                throw;
            }

            var newDataObjects = new List<RestObject>(browsingFolderDTOs.Count);
            var folderProject = restContainer?.Project as RestProject;
            newDataObjects.AddRange(browsingFolderDTOs.Select(p => p.Create(folderProject, restContainer)));

            var newObjectList = newDataObjects.Cast<IWorkstationObject>().ToList();
            // Checked after the objects have been built, so a cancelled call still does the
            // mapping work but returns null instead of a partial list.
            if (token.IsCancellationRequested)
            {
                _logger.DebugFormat("Fetching content of browsing folder({0}) is canceled.", restContainer?.Name);
                return null;
            }

            return newObjectList;
        }

        /// <summary>
        /// Loads published library shortcuts with one request per environment, covering all of its
        /// projects at once. Results go to partialResultCallBack as each environment finishes.
        /// </summary>
        public async Task GetLibraryContents(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestEnvironment, Task<IEnumerable<IWorkstationObject>>> apiCall = async restEnv =>
            {
                var restProjects = restEnv.AllChildren;
                // Maps project ids back to RestProject instances so each returned shortcut can be
                // tied to its project. Two projects with the same Id make ToDictionary throw,
                // which is reported as that environment's error.
                var projects = restProjects.ToDictionary(k => k.Id);
                var dtoProjects = restProjects.Select(p => p.ProjectDTO).ToList();
                var result = await _apiServiceLookup.GetPublishedLibraryContents(restEnv.EnvironmentDTO, dtoProjects, token, false);
                return CreateRestLibraryShortcutsList(projects, result);
            };
            await PerformCallPerEnvironment(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Loads every dataset of every project page by page. The lambda only turns one page of
        /// DTOs into workstation objects and keeps the total count, which the paging helper uses.
        /// </summary>
        public async Task GetDatasets(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetDatasets(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            await PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Same paging scheme as GetDatasets, applied to the GetRSDs lookup.
        /// </summary>
        public async Task GetDocuments(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetRSDs(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            await PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Returns the helper's task directly instead of awaiting it. Because PerformCallPerPage is
        /// async, any error still arrives through that task.
        /// </summary>
        public Task GetReports(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetReports(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            return PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Same paging scheme as GetDatasets, applied to dossiers.
        /// </summary>
        public async Task GetDossiers(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetDossiers(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            await PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Same paging scheme as GetDatasets, applied to HyperCards, returning the helper's task
        /// without awaiting it.
        /// </summary>
        public Task GetHyperCards(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetHyperCards(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            return PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }


        /// <summary>
        /// Pages through objects of the given client types in every project. clientTypes is
        /// captured by the lambda and passed unchanged to each page request.
        /// </summary>
        public Task GetObjects(IEnumerable<RestEnvironment> restEnvironments, List<ClientObjectType> clientTypes,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack,
            CancellationToken token)
        {
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> apiCall = async (restProject, offset, limit) =>
            {
                var result = await _apiServiceLookup.GetObjects(restProject.EnvironmentDTO, restProject.ProjectDTO,
                    clientTypes, offset, limit, token);
                return new PaginationResult<IWorkstationObject>
                {
                    Result = result.Result?.Select(dto => EVRELORDataObjectHelper.Create(restProject, dto)).ToList(),
                    TotalItems = result.TotalItems
                };
            };
            return PerformCallPerPage(restEnvironments, apiCall, partialResultCallBack, exceptionsCallBack, token);
        }

        /// <summary>
        /// Starts one paging task per project across all environments, all at once, then waits for
        /// them in the order they finish. Each task returns its own list of exceptions, and these
        /// are merged with any exception a task throws into one AggregateException for
        /// exceptionsCallBack. If there are errors but no callback, they are dropped.
        /// </summary>
        private async Task PerformCallPerPage(IEnumerable<RestEnvironment> restEnvironments,
            Func<RestProject, int, int, Task<PaginationResult<IWorkstationObject>>> callToExecute,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack,
            CancellationToken token)
        {
            var taskList = new List<Task<List<Exception>>>();
            foreach (var restProject in restEnvironments.SelectMany(p => p.ChildrenContainers))
            {
                // Each child container is cast to RestProject, so a container of another type
                // throws InvalidCastException here, before any waiting starts.
                var offsetTask = RestObjectLoadHelper.PerformCallPagePerProjectPage((RestProject)restProject, callToExecute,
                    partialResultCallBack, ITEMS_PER_PAGE, token);
                taskList.Add(offsetTask);
            }

            var allEx = new List<Exception>();
            while (taskList.Count > 0)
            {
                try
                {
                    // WhenAny gives back the first task to finish. It is removed before being
                    // awaited, so a faulted task is not picked again and the loop always shrinks.
                    var singleTask = await Task.WhenAny(taskList);
                    taskList.Remove(singleTask);
                    var exList = await singleTask;
                    if (exList?.Count > 0)
                    {
                        allEx.AddRange(exList);
                    }
                }
                catch (OperationCanceledException oce)
                {
                    _logger.Debug("Child operation Canceled", oce);
                }
                catch (Exception ex)
                {
                    allEx.Add(ex);
                }
            }
            if (allEx.Count > 0 && exceptionsCallBack != null)
            {
                var aggregateEx = new AggregateException(allEx);
                exceptionsCallBack(aggregateEx);
            }
        }

        /// <summary>
        /// Starts callToExecute for every environment at once and passes each result to
        /// partialResultCallBack as soon as that environment finishes. Unlike PerformCallPerPage,
        /// it checks the token before each wait. Once cancelled, it throws
        /// OperationCanceledException, skipping the remaining results and exceptionsCallBack.
        /// </summary>
        private async Task PerformCallPerEnvironment(IEnumerable<RestEnvironment> restEnvironments, Func<RestEnvironment, Task<IEnumerable<IWorkstationObject>>> callToExecute,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack,
            CancellationToken token)
        {
            var taskList = new List<Task<IEnumerable<IWorkstationObject>>>();
            foreach (var restEnvironment in restEnvironments)
            {
                taskList.Add(callToExecute(restEnvironment));
            }

            var allEx = new List<Exception>();
            while (taskList.Count > 0)
            {
                token.ThrowIfCancellationRequested();
                var singleTask = await Task.WhenAny(taskList);
                taskList.Remove(singleTask);
                // Only awaiting the finished task can throw here. Errors thrown by
                // partialResultCallBack are also caught and collected.
                try
                {
                    var result = await singleTask;
                    partialResultCallBack(result);
                }
                catch (OperationCanceledException oce)
                {
                    _logger.Debug("Operation Canceled", oce);
                }
                catch (Exception ex)
                {
                    allEx.Add(ex);
                }
            }
            if (allEx.Count > 0 && exceptionsCallBack != null)
            {
                var aggregateEx = new AggregateException(allEx);
                exceptionsCallBack(aggregateEx);
            }
        }

        /// <summary>
        /// Flattens the per-project shortcut lists into one list of RestLibraryShortcut objects. A
        /// project id in the response that is missing from restProjects throws
        /// KeyNotFoundException, which the caller reports as that environment's error.
        /// </summary>
        private List<IWorkstationObject> CreateRestLibraryShortcutsList(Dictionary<string, RestProject> restProjects,
            Dictionary<ProjectDTO, List<LibraryShortcutDTO>> shortcutObjects)
        {
            var foldersInProject = new List<IWorkstationObject>();
            foreach (var dto in shortcutObjects)
            {
                var projectDataObject = restProjects[dto.Key.Id];
                foldersInProject.AddRange(dto.Value.Select(p => new RestLibraryShortcut(projectDataObject, p)));
            }
            return foldersInProject;
        }

        /// <summary>
        /// Saves the object's binary definition under fileName in the local project and returns
        /// whether it worked. A null object or a null binary only logs and returns false, while an
        /// exception also opens an error message box.
        /// </summary>
        public async Task<bool> SaveLocalFile(IWorkstationObject selectedObject, string fileName, string windowToken)
        {
            if (selectedObject == null)
            {
                _logger.Error($"Trying to save null object definition to file");
                return false;
            }
            try
            {
                var binary = await _editingDossierService.GetBinary(selectedObject);
                if (binary == null)
                {
                    _logger.Error($"Could not get binary definition of object");
                    return false;
                }
                // The target is always the local project from LocalDataObjectHelper, whatever
                // project the object came from.
                var localFile = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), fileName);
                await _editingDossierService.SaveFileBinary(localFile, binary);
                return true;
            }
            catch (Exception ex)
            {
                var errInfo = string.Format(_localizedConstantsService.FAILED_DOWNLOAD_FILE, fileName);
                _logger.Error(errInfo, ex);
                var createMBMsg = new CreateMessageBoxMessage(windowToken, errInfo, _localizedConstantsService.ERROR_CAPTION,
                    WorkstationMessageBoxButton.OK,
                    MessageBoxImage.Error, WorkstationMessageBoxResult.None, WorkstationMessageBoxResult.OK)
                {
                    AdditionalInformation = ex.Message,
                };
                _localMessenger.Send(createMBMsg);
                return false;
            }
        }

        /// <summary>
        /// Walks restObject's decoded ancestor chain down from its project, using each container's
        /// cached children first and fetching a listing only on a miss. It returns the direct
        /// parent, or null when an ancestor cannot be found even after fetching. Throws
        /// ArgumentException when restObject or its decoded ancestors are null, and
        /// OperationCanceledException when a fetch is cancelled.
        /// </summary>
        public async Task<IRestContainer> FindParentContainer(RestObject restObject, CancellationToken token = default(CancellationToken))
        {
            if (restObject?.DecodedAncestors == null)
            {
                throw new ArgumentException("Decoded Ancestors or Rest Object are not available");
            }

            var currentContainer = restObject.Project as IRestContainer;
            foreach (var currentParent in restObject.DecodedAncestors)
            {
                // Only containers can be steps on the path, so a plain object with the same Id as
                // the ancestor is not matched.
                var foundObject = currentContainer.Children.FirstOrDefault(c => (c is IRestContainer) && c.Id == currentParent.Id);
                if (foundObject == null)
                {
                    var fetchedChildren = await FetchContentOfRestContainer(currentContainer, token);
                    // The fetched list replaces the cached children. If the fetch was cancelled,
                    // it returns null, and the search stops with a cancellation instead.
                    token.ThrowIfCancellationRequested();
                    currentContainer.Children = fetchedChildren;
                    foundObject = fetchedChildren.FirstOrDefault(c => (c is IRestContainer) && c.Id == currentParent.Id);
                }
                currentContainer = foundObject as IRestContainer;
                if (currentContainer == null)
                {
                    return null;
                }
            }

            // Makes sure the parent's cached children include the object itself. If not, the
            // listing is refreshed, but the parent is returned even if the object is still missing
            // afterwards.
            if (currentContainer.Children.FirstOrDefault(obj => obj.Id == restObject.Id) == null)
            {
                var fetchedChildren = await FetchContentOfRestContainer(currentContainer, token);
                token.ThrowIfCancellationRequested();
                currentContainer.Children = fetchedChildren;
            }
            return currentContainer;
        }

        /// <summary>
        /// Removes a shortcut from the library and returns true on success. Both an Error status
        /// and any exception open an error message box and return false, and only success sends a
        /// Delete operation with the project as expected parent.
        /// </summary>
        public async Task<bool> RemoveShortcutFromLibrary(RestLibraryShortcut restLibraryShortcut, string windowToken)
        {
            try
            {
                restLibraryShortcut.EnsureObjectNotNull(nameof(restLibraryShortcut));
                var project = restLibraryShortcut.Project as RestProject;
                project.EnsureObjectNotNull(nameof(project));
                var environmentDTO = project.EnvironmentDTO;
                var projectDTO = project.ProjectDTO;
                environmentDTO.EnsureObjectNotNull(nameof(environmentDTO));
                var response =
                    await _apiServiceActions.RemoveShortcutFromLibrary(environmentDTO, projectDTO,
                        restLibraryShortcut.LibraryShortcutDTO);
                // A null response counts as success, the same rule DeleteRestObjects uses.
                if (response != null && response.Status == RestStatus.Error)
                {
                    var caption = string.Format(_localizedConstantsService.RemoveShortcutFromLibraryFailed,
                        restLibraryShortcut.Name);
                    MessageBoxHelpers.PopupErrorMessage(caption,
                        windowToken, _localMessenger, response.Message);
                    return false;
                }
            }
            catch (Exception ex)
            {
                var newException = string.Format(_localizedConstantsService.RemoveShortcutFromLibraryFailed,
                    restLibraryShortcut?.Name);
                MessageBoxHelpers.PopupErrorMessage(ex, newException,
                    windowToken, _localMessenger);
                return false;
            }

            var doe = new DataObjectOperation(WorkStationObjectAction.Delete)
            {
                SourceList = new List<IWorkstationObject> { restLibraryShortcut },
                ExpectedSmartFolder = restLibraryShortcut.ValidSmartFolder(),
                ExpectedParentBrowsingNode = restLibraryShortcut.Project
            };
            _localMessenger.Send(doe, string.Empty);
            return true;
        }
    }
}
