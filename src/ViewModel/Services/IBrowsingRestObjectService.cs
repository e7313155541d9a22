using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Enums;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Server-side object operations; windowToken names the window that started each call.
    /// </summary>
    public interface IBrowsingRestObjectService
    {
        Task<List<IWorkstationObject>> DeleteRestObjects(IEnumerable<RestObject> objectsToDelete, string windowToken);
        Task<List<IWorkstationObject>> MoveRestObjectToAnotherFolder(IEnumerable<RestObject> objectsToMove, IRestContainer targetContainer, string windowToken);
        /// <summary>
        /// Objects that fail to rename are passed to failedItemsCallback, so one failure does not
        /// stop the batch.
        /// </summary>
        Task<List<IWorkstationObject>> RenameRestObjects(IEnumerable<RestObject> objectsToRename, string renameToText, Action<List<IWorkstationObject>> failedItemsCallback, string windowToken);
        Task<List<IWorkstationObject>> PasteRestObjects(IEnumerable<RestObject> sourceObjects, IRestContainer targetContainer, string windowToken);
        Task<RestFolder> CreateEmptyFolder(IRestContainer parentRestContainer, string windowToken);

        /// <summary>
        /// Saves the local dossier as a new dossier at the target environment
        /// </summary>
        /// <param name="selectedObject">Selected object as target location</param>
        /// <param name="fileName">New Dossier name</param>
        /// <param name="windowToken">Window as the initiator</param>
        /// <returns></returns>
        Task<bool> SaveLocalFile(IWorkstationObject selectedObject, string fileName, string windowToken);


        #region Fetching

        /// <summary>
        /// Fetches the content of a local project
        /// </summary>
        /// <param name="localProjectDataObject">The local project data object</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="partialResultCallBack">Partial result callback</param>
        /// <returns>Task</returns>
        Task<List<IWorkstationObject>> FetchContentOfLocalProject(LocalProject localProjectDataObject, CancellationToken token, Action<IEnumerable<IWorkstationObject>> partialResultCallBack = null);


        /// <summary>
        /// Fetches the content of any rest container
        /// </summary>
        /// <param name="restContainer">The Rest container</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>Task<List<IWorkstationObject>></returns>
        Task<List<IWorkstationObject>> FetchContentOfRestContainer(IRestContainer restContainer, CancellationToken token = default(CancellationToken));
        #endregion

        #region My Library
        /// <summary>
        /// The My Library fetches below report results in chunks through partialResultCallBack and
        /// collect errors into an AggregateException instead of throwing.
        /// </summary>
        Task GetDossiers(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack, Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetLibraryContents(IEnumerable<RestEnvironment> restEnvironments, Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetDatasets(IEnumerable<RestEnvironment> restEnvironments,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetDocuments(IEnumerable<RestEnvironment> restEnvironments,
            Action<IEnumerable<IWorkstationObject>> partialResultCallBack,
            Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetReports(IEnumerable<RestEnvironment> restEnvironments,
Action<IEnumerable<IWorkstationObject>> partialResultCallBack, Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetHyperCards(IEnumerable<RestEnvironment> restEnvironments,
Action<IEnumerable<IWorkstationObject>> partialResultCallBack, Action<AggregateException> exceptionsCallBack, CancellationToken token);

        Task GetObjects(IEnumerable<RestEnvironment> restEnvironments, List<ClientObjectType> clientTypes,
Action<IEnumerable<IWorkstationObject>> partialResultCallBack, Action<AggregateException> exceptionsCallBack, CancellationToken token);

        /// <summary>
        /// Find a parent ancestor level container for a rest server object
        /// </summary>
        /// <param name="restObject">Rest object</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>parent IRestContainerObject object</returns>
        Task<IRestContainer> FindParentContainer(RestObject restObject, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Removes the shortcut form library. WARNING! the store object can be deleted if there are no other shortcuts.
        /// </summary>
        /// <param name="restLibraryShortcut">The rest library shortcut.</param>
        /// <param name="windowToken">The window token.</param>
        /// <returns></returns>
        Task<bool> RemoveShortcutFromLibrary(RestLibraryShortcut restLibraryShortcut, string windowToken);
        #endregion 
    }
}
