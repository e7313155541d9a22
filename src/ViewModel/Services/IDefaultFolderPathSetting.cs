namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Service that reads and write the default download folder path for drag and drop 
    /// </summary>
    public interface IDefaultFolderPathSetting
    {
        /// <summary>
        ///  Gets the default document folder from the drag drop out setting if such exists other wise returns the document folder
        /// </summary>
        /// <returns></returns>
        string GetDefaultDocumentFolder();


        /// <summary>
        /// Gets the default download folder
        /// </summary>
        /// <returns></returns>
        string GetDefaultFolderFromSetting();


        /// <summary>
        /// Saves the default folder settings
        /// </summary>
        /// <param name="defaultFolderPath">The default folder path.</param>
        void SaveDefaultFolderSettings(string defaultFolderPath);
    }
}
