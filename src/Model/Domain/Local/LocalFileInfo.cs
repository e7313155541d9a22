/*
 * Wraps a local file as a workstation object with a lazily computed identity. A FileInfo for the
 * given path supplies the location, dates, name and existence. The last-opened time is stored
 * separately: it is set at construction and updated whenever the file is opened for reading or
 * writing. Identity is the UniqueId, made from the owning project's UniqueId and the full path and
 * fixed on first read. Equals and GetHashCode both use it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Workstation.Model.Common;
using Workstation.Model.Domain.Common;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;
using Newtonsoft.Json;
using Common.Logging;

namespace Workstation.Model.Domain.Local
{
    [DataContract]
    public class LocalFileInfo : PreviewObject, ILocalFileInfo
    {
        /// <summary>
        /// Empty means not yet computed. UniqueId fills it on first read.
        /// </summary>
        private string _uniqueId = string.Empty;
        private DateTime _lastOpened = DateTime.Now;
        /// <summary>
        /// Shared by all instances and used only to log Refresh failures.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(LocalFileInfo).FullName);

        public LocalFileInfo(string fileName)
            : this(null, fileName, DateTime.Now)
        {
        }
        public LocalFileInfo(LocalProject localProject, string fileName)
            : this(localProject, fileName, DateTime.Now)
        {
        }

        /// <summary>
        /// The serializer calls this constructor with the saved last-opened time. The other
        /// constructors pass the current time.
        /// </summary>
        [JsonConstructor]
        public LocalFileInfo(LocalProject localProject, string fileName, DateTime lastOpened)
            : base(new CoverPageDTO(null), null)
        {
            // FileInfo caches the file's attributes, so Exists, the dates and Directory reflect
            // the file as it was when first read or at the last Refresh.
            _fileInfoBack = new FileInfo(fileName);
            _localProject = localProject;
            _lastOpened = lastOpened;
        }

        /// <summary>
        /// The DateTime the local file was last opened
        /// </summary>
        [DataMember]
        public DateTime LastOpened { get { return _lastOpened; } }

        /// <summary>
        /// Whether or not this local file exists
        /// </summary>
        public bool Exists { get { return _fileInfoBack.Exists; } }

        /// <summary>
        /// Gets a FileStream to open this file
        /// </summary>
        public FileStream OpenRead()
        {
            // The open time is recorded before the stream is opened, so it changes even if the
            // open then throws.
            _lastOpened = DateTime.Now;
            return _fileInfoBack.OpenRead();
        }

        /// <summary>
        /// Opens the local file for writing, replacing its contents
        /// </summary>
        public FileStream OpenWrite()
        {
            _lastOpened = DateTime.Now;
            // FileMode.Create creates the file or empties an existing one. FileShare.None blocks
            // other opens until the returned stream is disposed.
            return _fileInfoBack.Open(FileMode.Create, FileAccess.Write, FileShare.None);
        }

        /// <summary>
        /// Refreshes the underlying LocalFileInfo
        /// </summary>
        public void Refresh()
        {
            try
            {
                // Re-reads the file's attributes so that Exists and the dates show its current
                // state. Of these, only Exists is announced to listeners.
                _fileInfoBack.Refresh();
                RaisePropertyChanged("Exists");
            }
            catch(IOException ex)
            {
                // The IOException is logged and not rethrown, so callers do not see the failure.
                _logger.Error(string.Format("Failed to locate the local file: {0}", _fileInfoBack.FullName), ex);
            }
        }

        /// <summary>
        /// Full path of the file 
        /// </summary>
        [DataMember(Name="FileName")]
        public string Location
        {
            get { return _fileInfoBack.FullName; }
        }

        /// <summary>
        /// Created date of the file
        /// </summary>
        public DateTime DateCreated
        {
            get { return _fileInfoBack.CreationTime; }
        }

        /// <summary>
        /// The date modified of the local file
        /// </summary>
        public DateTime DateModified
        {
            get { return _fileInfoBack.LastWriteTime; }
        }

        /// <summary>
        /// The name of the file without the extension
        /// </summary>
        public string Name
        {
            get { return  _fileInfoBack.Name.GetFileNameWithoutExtension(); }
        }

        public IOwner Owner
        {
            get { return null; }
        }

        private LocalProject _localProject;
        private FileInfo _fileInfoBack;

        public LocalProject Project
        {
            get
            {
                return _localProject;
            }
            set
            {
                _localProject = value;
            }
        }

        /// <summary>
        /// Gives interface callers the same project as the typed Project property.
        /// </summary>
        IWorkstationProject IWorkstationObject.Project
        {
            get
            {
                return _localProject;
            }
        }

        public ObjectSubtype Subtype
        {
            get { return ObjectSubtype.ReportWritingDocumentBinaryFile; }
        }

        /// <summary>
        /// We use the full path as our ID
        /// </summary>
        public string Id
        {
            // Because the full path is the Id, two instances for the same path and project are
            // equal.
            get { return _fileInfoBack.FullName; }
        }

        public ClientObjectType WorkstationObjectType
        {
            get { return ClientObjectType.LocalFile; }
        }

        public string UniqueId
        {
            get
            {
                if (string.IsNullOrEmpty(_uniqueId))
                {
                    // For example, a project with UniqueId "LocalEnvironment/LocalProject" and the
                    // path C:\docs\a.txt give "LocalEnvironment/LocalProject/C:\docs\a.txt". A
                    // null project gives "/C:\docs\a.txt". The value is cached, so setting Project
                    // after the first read does not change it.
                    _uniqueId = string.Format("{0}/{1}",Project?.UniqueId, Id);
                }
                return _uniqueId;
            }
        }

        public DirectoryInfo Directory
        {
            get
            {
                return _fileInfoBack.Directory;
            }
        }

        public override bool Equals(object obj)
        {
            var x = obj as LocalFileInfo;
            if (x == null)
            {
                return false;
            }

            if ((!object.Equals(UniqueId, x.UniqueId)))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the same value that Equals compares, so equal instances hash alike.
            return 2 ^ ((UniqueId == null) ? 1 : UniqueId.GetHashCode());
        }
    }
}
