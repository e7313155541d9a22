using System;
using System.IO;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Reads and writes the default download folder kept in the user settings (DefaultFolder).
    /// </summary>
    public class DefaultFolderPathSetting : IDefaultFolderPathSetting
    {
        private readonly ISettings _settings;

        public DefaultFolderPathSetting(ISettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The stored folder when it still exists, otherwise the user's Documents folder.
        /// </summary>
        public string GetDefaultDocumentFolder()
        {
            var folder = GetDefaultFolderFromSetting();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            return folder;
        }

        public string GetDefaultFolderFromSetting()
        {
            return _settings.DefaultFolder;
        }

        public void SaveDefaultFolderSettings(string defaultFolderPath)
        {
            _settings.DefaultFolder = defaultFolderPath;
            _settings.Save();
        }
    }
}
