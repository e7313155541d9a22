using Workstation.Utils.Extensions;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Enums;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Workstation.ViewModel.Services;
using Workstation.Utils;

namespace Workstation.Model.Services.Local
{
    /// <summary>
    /// Reads and saves local .evrelor files as base64 strings, keeps the recent-files list in
    /// settings, and searches user folders for these files.
    /// </summary>
    public class EVRELORFileService : IMSTRFileService
    {
        private ISettings _currentSettings;

        /// <summary>
        /// Static, yet assigned in the constructor, so every instance overwrites the same logger.
        /// </summary>
        private static ILog _logger;
        private readonly int MAX_NUMBER_OF_RECENT_FILES = 100;
        private readonly int MAX_NUMBER_OF_RECENT_FOLDERS = 25;
        private readonly string EVRELOR_FILE_EXTENSION_TYPE = "*.evrelor";
        private readonly List<KnownFolderType> _searchableFolders = new List<KnownFolderType>
        {
            KnownFolderType.Downloads
        };
        private readonly List<Environment.SpecialFolder> _specialFolders = new List<Environment.SpecialFolder>
        {
            Environment.SpecialFolder.Desktop,
            Environment.SpecialFolder.Personal,
        };
        private List<string> _targetSearchLocations = new List<string>();

        /// <summary>
        /// Folder locations are resolved lazily. An empty result is not cached, so it is looked up
        /// again on the next access.
        /// </summary>
        private List<string> _TargetSearchLocations
        {
            get
            {
                if (!_targetSearchLocations.Any())
                {
                    _targetSearchLocations = GetTargetFolderLocations();
                }

                return _targetSearchLocations;
            }
        }

        public EVRELORFileService(ISettings currentSettings)
        {
            _currentSettings = currentSettings;
            _logger = LogManager.GetLogger(this.GetType().FullName);
        }

        public List<IWorkstationObject> GetRecentFiles()
        {
            // Drops entries whose file no longer exists, refreshing existing ones first, then
            // keeps at most the 100 most recently opened. The trimmed list is saved back to
            // settings.
            _currentSettings.RecentFiles = _currentSettings.RecentFiles
                                                           .Where(recentFile =>
                                                           {
                                                               if(recentFile.Exists)
                                                               {
                                                                   recentFile.Refresh();
                                                               }
                                                               return recentFile.Exists;
                                                           })
                                                           .OrderByDescending(rf => rf.LastOpened)
                                                           .Take(MAX_NUMBER_OF_RECENT_FILES).ToList();
            _currentSettings.Save();

            //ISettings subclass is private, we cannot cast it to the generic type
            return _currentSettings.RecentFiles.ToList<IWorkstationObject>();
        }

        /// <summary>
        /// Returns a number of recent distinct locations
        /// as specified by the MAX_NUMBER_OF_RECENT_FOLDERS constant.
        /// </summary>
        /// <returns>list of distinct recent locations</returns>
        private IEnumerable<string> GetRecentFileLocations()
        {
            // Folders are ordered by the most recent file in them, de-duplicated, and capped at
            // 25.
            return _currentSettings.RecentFiles
                .OrderByDescending(rf => rf.LastOpened)
                .Select(recentFile => recentFile.Directory.FullName)
                .Distinct()
                .Take(MAX_NUMBER_OF_RECENT_FOLDERS);
        }

        public async Task<string> GetBinaryString(ILocalFileInfo mstrfile)
        {
            var binaryString = string.Empty;
            // Open the file to read from.
            using (FileStream file = mstrfile.OpenRead())
            {
                // The whole file is buffered in memory. The int cast assumes the length fits in
                // Int32.
                byte[] b = new byte[file.Length];
                // The byte count is << 0x00100000, no need to cast to Int64
                await file.ReadAsync(b, 0, (int)file.Length);
                binaryString = Convert.ToBase64String(b);

                //put file in the local project
                AddToRecent(mstrfile);
            }
            return binaryString;
        }

        public async Task<string> GetBinaryString(string evrelorFilePath)
        {
            var binaryString = string.Empty;
            // A null path gives an empty string, not an exception.
            if (evrelorFilePath == null)
            {
                return binaryString;
            }

             ILocalFileInfo mstrfile = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), evrelorFilePath);
            // Open the file to read from.
            using (FileStream file = mstrfile.OpenRead())
            {
                byte[] b = new byte[file.Length];
                // The byte count is << 0x00100000, no need to cast to Int64
                await file.ReadAsync(b, 0, (int)file.Length);
                binaryString = Convert.ToBase64String(b);

                //put file in the local project
                AddToRecent(mstrfile);
            }
            return binaryString;
        }

        public void AddToRecent(ILocalFileInfo mstrfile)
        {
            var recentFiles = _currentSettings.RecentFiles;
            // Entries are matched by Location. A file already in the list is replaced in place, so
            // its position does not change; otherwise it is appended. Order is applied only when
            // the list is read.
            var fileAlreadyExistsIndex = recentFiles.FindIndex(f => f.Location == mstrfile.Location);
            if (fileAlreadyExistsIndex == -1)
            {
                recentFiles.Add(mstrfile);
            }
            else
            {
                recentFiles[fileAlreadyExistsIndex] = mstrfile;
            }
            _currentSettings.Save();
        }

        public async Task<ILocalFileInfo> SaveBinaryString(string evrelorFilePath, string binaryString, bool overwrite)
        {
            var fileExists = File.Exists(evrelorFilePath);
            // Writes when the file is missing or overwrite is set; otherwise returns null without
            // touching the file.
            if (!fileExists | overwrite)
            {
                LocalFileInfo mstrfile = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), evrelorFilePath);
                using (FileStream file = mstrfile.OpenWrite())
                {
                    // Throws FormatException on input that is not valid base64, after the file has
                    // already been opened for writing.
                    byte[] encodedBinaryString = Convert.FromBase64String(binaryString);
                    await file.WriteAsync(encodedBinaryString, 0, encodedBinaryString.Length);
                    //put file in the local project
                    AddToRecent(mstrfile);
                }
                return mstrfile;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the folders to search: the known folders followed by the special folders.
        /// </summary>
        /// <returns>List of folder paths.</returns>
        private List<string> GetTargetFolderLocations()
        {
            var folderLocations = new List<string>();
            foreach (var folderType in _searchableFolders)
            {
                try
                {
                    // A known folder that cannot be resolved is logged and skipped, so the list
                    // may hold fewer entries.
                    var knownFolder = new KnownFolder(folderType);
                    folderLocations.Add(knownFolder.Path);
                }
                catch (ExternalException exception)
                {
                    _logger.Error("An Exception occurred while trying to get the .evrelor files " + exception.ErrorCode);
                }
            }

            // Special folders are added without a check and may yield an empty path when the
            // folder is unavailable.
            _specialFolders.ForEach(specialFolder => folderLocations.Add(Environment.GetFolderPath(specialFolder)));
            return folderLocations;
        }

        /// <summary>
        /// Return file list, including files from both local machine and EVRELOR folders.
        /// </summary>
        /// <param name="partialResultCallBack">Partial result.</param>
        /// <returns>List of Local Workstation files.</returns>
        public List<ILocalFileInfo> GetFilesFromLocalMachine(Action<IEnumerable<IWorkstationObject>> partialResultCallBack)
        {
            // Target folders are searched before recent folders. Each folder's results also reach
            // the callback as they are found.
            List<ILocalFileInfo> filesFromTargetLocations = GetFilesFromTargetLocations(partialResultCallBack);
            List<ILocalFileInfo> filesFromRecentFolders = GetFilesFromRecentFolders(partialResultCallBack);

            var fileInfoList = new List<ILocalFileInfo>();
            fileInfoList.AddRange(filesFromTargetLocations);
            fileInfoList.AddRange(filesFromRecentFolders);
            return fileInfoList;
        }

        /// <summary>
        /// Gets selected files from targeted folders.
        /// </summary>
        /// <param name="partialResultCallBack">Partial results.</param>
        /// <returns>List of Local Workstation file.</returns>
        private List<ILocalFileInfo> GetFilesFromTargetLocations(Action<IEnumerable<IWorkstationObject>> partialResultCallBack)
        {
            var filesFromTargetLocations = new List<ILocalFileInfo>();
            foreach (var targetLocation in _TargetSearchLocations)
            {
                try
                {
                    // A failure in one location is logged and the search moves on to the next.
                    filesFromTargetLocations.AddRange(GetLocalFiles(partialResultCallBack, targetLocation, SearchOption.AllDirectories));
                }
                catch (Exception exception)
                {
                    _logger.Warn("An Exception occurred while trying to get the .evrelor files " + exception.Message);
                }
            }
            return filesFromTargetLocations;
        }

        private List<ILocalFileInfo> GetLocalFiles(Action<IEnumerable<IWorkstationObject>> partialResultCallBack, string path, SearchOption searchOption)
        {
            var partialLoadList = new List<ILocalFileInfo>();
            var iteratedLocalFiles = EnumerateFiles(path, EVRELOR_FILE_EXTENSION_TYPE, searchOption);

            // ToList forces the lazy enumeration here, so any directory error surfaces inside
            // EnumerateFiles and is handled there.
            foreach (var filePath in iteratedLocalFiles.ToList())
            {
                try
                {
                    partialLoadList.Add((ILocalFileInfo)new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), filePath));
                }
                catch (Exception exception)
                {
                    _logger.Error("An error occurred while trying to convert to local file", exception);
                }
            }

            if(partialResultCallBack != null)
            {
                // The callback runs through WorkstationDispatcher, once per searched folder, even
                // when that folder yields an empty list.
                WorkstationDispatcher.Invoke(() => { partialResultCallBack.Invoke(partialLoadList); });
            }

            return partialLoadList;
        }

        /// <summary>
        /// Gets files from recent folders that does not contain files in the targeted folers.
        /// </summary>
        /// <param name="partialResultCallBack">Partial results.</param>
        /// <returns>List of Local Workstation file.</returns>
        private List<ILocalFileInfo> GetFilesFromRecentFolders(Action<IEnumerable<IWorkstationObject>> partialResultCallBack)
        {
            var filesFromRecentFolders = new List<ILocalFileInfo>();
            
            // Recent folders whose path contains a target location are skipped, because the
            // recursive target search already covers them.
            var recentFileLocations = GetRecentFileLocations()?
                .Where(recentFile => !_TargetSearchLocations.Any(defaultLocation => recentFile.Contains(defaultLocation)))
                .ToList() ?? new List<string>();
            
            foreach (var folderPath in recentFileLocations)
            {
                // Recent folders are searched only at the top level, not recursively.
                filesFromRecentFolders.AddRange(GetLocalFiles(partialResultCallBack, folderPath, SearchOption.TopDirectoryOnly));
            }

            return filesFromRecentFolders;
        }

        /// <summary>
        /// This code is from
        /// https://stackoverflow.com/questions/929276/how-to-recursively-list-all-the-files-in-a-directory-in-c
        /// 
        /// Recursively list the files. This is in order to deal with some issues with Directory.EnumerateFiles
        /// The code has two fixes from the stackoverflow question.
        /// 1. It does not throw an exception if the file is a file and not a directory
        /// 2. It handles the issue cause by System Restore Volume Information https://stackoverflow.com/questions/910080/access-is-denied-to-antoher-users-tmp-folder-in-windows/3715038#3715038
        /// </summary>
        /// <param name="path">Folder path.</param>
        /// <param name="searchPattern">Search search pattern.</param>
        /// <param name="searchOpt">Determine whether to search the sub directory or not.</param>
        /// <returns>All the file found</returns>
        private IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOpt)
        {
            try
            {
                IEnumerable<string> mstrfiles = Enumerable.Empty<string>();
                // Subfolders are enumerated one by one, so an access error in one subtree returns
                // empty for that subtree only and does not stop the whole search.
                if (searchOpt == SearchOption.AllDirectories)
                {
                    //Loop to all the subfiles
                    mstrfiles = Directory.EnumerateDirectories(path).SelectMany(x => EnumerateFiles(x, searchPattern, searchOpt));
                }
                return mstrfiles.Concat(Directory.EnumerateFiles(path, searchPattern));
            }
            catch (UnauthorizedAccessException exception)
            {
                // Because enumeration is lazy, these handlers catch only errors raised while this
                // call builds its sequence; later errors surface when the caller enumerates it.
                _logger.Warn($@"There was an unauthorized exception while trying to get the files with {searchPattern} search pattern. {exception.Message}");
                return Enumerable.Empty<string>();
            }

            catch (Exception exception)
            {
                _logger.Warn($@"There was an exception while trying to get the files with {searchPattern} search pattern. {exception.Message}");
                return Enumerable.Empty<string>();
            }
        }
    }
}
