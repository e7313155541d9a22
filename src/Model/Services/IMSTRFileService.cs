namespace Workstation.Model.Services
{
    using System.Collections.Generic;
    using Domain;
    using Domain.Local;
    using DTO;
    using System.Threading.Tasks;

    /// <summary>
    /// Reads, saves and lists local files and keeps the recent-files list.
    /// </summary>
    public interface IMSTRFileService
    {
        /// <summary>
        /// Gets the binary of a evrelor file in Base64 format.
        /// </summary>
        /// <param name="evrelorFilePath">The path of the evrelor file.</param>
        /// <returns>A base 64 string.</returns>
        Task<string> GetBinaryString(string evrelorFilePath);

        Task<string> GetBinaryString(ILocalFileInfo mstrfile);

        List<IWorkstationObject> GetRecentFiles();

        /// <summary>
        /// Saves a base 64 binary string to a specified evrelor file path.
        /// </summary>
        /// <param name="evrelorFilePath">The path of the evrelor file to save.</param>
        /// <param name="binaryString">Base 64 encoded string of the file.</param>
        /// <param name="overwrite">Will the file be overwritten.</param>
        /// <returns>The information of the saved local file.</returns>
        Task<ILocalFileInfo> SaveBinaryString(string evrelorFilePath, string binaryString, bool overwrite);

        /// <summary>
        /// Partial results reach the callback while the scan runs; the complete list is the return
        /// value.
        /// </summary>
        List<ILocalFileInfo> GetFilesFromLocalMachine(System.Action<IEnumerable<IWorkstationObject>> partialResultCallBack);

        /// <summary>
        /// Adds a workstation object to the recent files list.
        /// </summary>
        /// <param name="mstrfile">The evrelor file's local path/</param>
        void AddToRecent(ILocalFileInfo mstrfile);
    }
}
