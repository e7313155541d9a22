using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Domain.Local;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Reads and writes an object's content as a string; overloads choose the path for server
    /// dossiers, local files or data sources.
    /// </summary>
    public interface IEditingDossierService
    {
        /// <summary>
        /// Gets the binary asynchronous.
        /// </summary>
        /// <param name="workstationObject">A rest or local object</param>
        /// <param name="cancelToken">Cancel Token</param>
        /// <returns>Dossier Binary</returns>
        Task<string> GetBinary(IWorkstationObject workstationObject, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken));


        /// <summary>
        /// Gets the binary asynchronous.
        /// </summary>
        /// <param name="restDossier">Rest Dossier</param>
        /// <param name="cancelToken">Cancel Token</param>
        /// <returns>Dossier Binary</returns>
        Task<string> GetBinary(RestDossier restDossier, CancellationToken cancelToken);

        /// <summary>
        /// Gets the binary asynchronous.
        /// </summary>
        /// <param name="localFile">File info.</param>
        /// <param name="cancelToken">Cancel Token</param>
        /// <returns>Dossier Binary</returns>
        Task<string> GetBinary(LocalFileInfo localFile, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken));


        /// <summary>
        /// Gets the binary assynchronous
        /// </summary>
        /// <param name="dataSources">Data Sources as rest objects</param>
        /// <param name="cancelToken">Cancel Token</param>
        /// <returns></returns>
        Task<string> GetBinary(List<RestObject> dataSources, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken));
        
        /// <summary>
        /// Gets the publish information asynchronous.
        /// </summary>
        /// <param name="restObject">Rest Object</param>
        /// <returns>Dossier Binary</returns>
        Task<string> GetPublishInfo(RestObject restObject);

        /// <summary>
        /// Saves the dossier binary.
        /// </summary>
        /// <param name="dossierObject">The dossier information.</param>
        /// <param name="binary">The binary.</param>
        /// <returns>Dossier Object</returns>
        Task<IWorkstationObject> SaveDossierBinary(IWorkstationObject dossierObject, string binary);

        /// <summary>
        /// Saves the rest object binary.
        /// </summary>
        /// <param name="restObject">The rest object handle.</param>
        /// <param name="binary">The binary.</param>
        /// <param name="cancelToken">Cancellation token</param>
        /// <returns></returns>
        Task<IWorkstationObject> SaveRestObjectBinary(RestObject restObject, string binary, CancellationToken cancelToken = default(CancellationToken));

        /// <summary>
        /// Saves the file binary.
        /// </summary>
        /// <param name="localFile">The file to save.</param>
        /// <param name="binary">The binary.</param>
        /// <returns></returns>
        Task<IWorkstationObject> SaveFileBinary(LocalFileInfo localFile, string binary);
    }
}
