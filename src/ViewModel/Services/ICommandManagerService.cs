using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Script upload, open and download, with windowId used when the call comes from a window.
    /// </summary>
    public interface ICommandManagerService
    {
        /// <summary>
        /// Uploads a script to a given environment
        /// </summary>
        /// <param name="availableEnvironments">List of available environments as user input for the "file bind" helper</param>
        /// <param name="windowId">If from a window</param>
        /// <returns></returns>
        Task UploadScript(List<IWorkstationEnvironment> availableEnvironments, string windowId = null);

        /// <summary>
        /// Opens a script as a workstation local file
        /// </summary>
        /// <param name="restScript">Rest script</param>
        /// <param name="windowId">If from a window</param>
        /// <returns></returns>
        Task OpenScript(RestScript restScript, string windowId = null);


        /// <summary>
        /// Downloads Saves a script to local 
        /// </summary>
        /// <param name="restScript">Rest object</param>
        /// <param name="windowId">If from a window</param>
        void DownloadScript(RestScript restScript, string windowId = null);
    }
}
