/*
 * Represents a library shortcut as a workstation object with preview and certification data. The
 * shortcut DTO supplies the id, name and sharing dates, while its embedded object DTO supplies the
 * description, owner, preview and certification. The constructor overwrites the embedded DTO's
 * type and subtype. A share link is built on demand by turning that embedded DTO into a REST
 * object.
 */
using System;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Model.Domain.Common;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using System.ComponentModel;
using Workstation.Model.Services.RestServer;

namespace Workstation.Model.Domain.RestServer
{
    public class RestLibraryShortcut : NotifyPropertyChangedBase, IWorkstationObject, IPreviewObject, IHasCertification
    {
        private string _uniqueId = string.Empty;
        private PreviewObject _previewObject;
        protected LibraryShortcutDTO _libraryShortCutDTO;
        protected IWorkstationProject _project;

        public RestLibraryShortcut(RestProject project, LibraryShortcutDTO dto)
        {
            if (dto == null)
            {
                // Only the DTO is required. The project may be null, in which case the preview
                // gets a null dossier server URL.
                throw new ArgumentNullException(nameof(LibraryShortcutDTO));
            }
            _libraryShortCutDTO = dto;
            _project = project;
            string dossierServerUrl = project?.EnvironmentDTO?.DossierServerURL;
            _previewObject = new PreviewObject(dto.EVRELORObjectDTO, dossierServerUrl);

            // Forces the wrapped object to read as a report-writing document definition, whatever
            // type the server sent. This changes the DTO the caller passed in.
            _libraryShortCutDTO.EVRELORObjectDTO.Type = ObjectType.DocumentDefinition;
            _libraryShortCutDTO.EVRELORObjectDTO.Subtype = ObjectSubtype.ReportWritingDocument;

            CertificationObject = new CertificationObject(dto.EVRELORObjectDTO);
        }

        public LibraryShortcutDTO LibraryShortcutDTO => _libraryShortCutDTO;

        public IWorkstationProject Project => _project;

        public string UniqueId
        {
            get
            {
                if (String.IsNullOrEmpty(_uniqueId))
                {
                    // Needs Project. For example, project 'P1' and id 'X' give 'P1/X', which is
                    // cached after the first non-empty result.
                    _uniqueId = $"{Project.UniqueId}/{Id}";
                }
                return _uniqueId;
            }
        }

        public string Name => _libraryShortCutDTO.Name ?? _libraryShortCutDTO.EVRELORObjectDTO?.Name;

        public string Description => _libraryShortCutDTO.EVRELORObjectDTO?.Description;

        public ObjectSubtype Subtype => ObjectSubtype.LibraryShortcut;

        /// <summary>
        /// Both dates come from DateShared, so modified and created always match.
        /// </summary>
        public DateTime DateModified => _libraryShortCutDTO.DateShared;

        public DateTime DateCreated => _libraryShortCutDTO.DateShared;

        public IOwner Owner => _libraryShortCutDTO.EVRELORObjectDTO?.Owner;

        public DateTime DateViewed => _libraryShortCutDTO.DateViewed;

        public string Id => _libraryShortCutDTO.Id;

        public ClientObjectType WorkstationObjectType => ClientObjectType.LibraryShortcut;

        private string _publishLink = null;

        /// <summary>
        /// A null result is not cached, so each read tries again until a link is produced.
        /// </summary>
        public string PublishLink => _publishLink ?? (_publishLink = GetRestObjectPublishLink());

        private string GetRestObjectPublishLink()
        {
            var restProject = Project as RestProject;
            if (restProject == null || _libraryShortCutDTO?.EVRELORObjectDTO == null)
            {
                return null;
            }
            var restObject = EVRELORDataObjectHelper.Create(_libraryShortCutDTO.EVRELORObjectDTO, restProject, null);
            // A link is built only when the new object's environment has a dossier server URL.
            return string.IsNullOrEmpty(restObject?.Project?.EnvironmentDTO?.DossierServerURL) ? null : restObject.CreateShareLink();
        }

        #region IHasCertification
        public ICertificationObject CertificationObject { get; }
        #endregion

        public bool IsDossier => _libraryShortCutDTO.EVRELORObjectDTO.IsDossier();

        #region IPreviewObject Implementation

        public Uri CoverPageUri
        {
            get => _previewObject.CoverPageUri;
            set
            {
                // Changing the URI discards the cached image through the CoverPage setter, which
                // raises the change.
                if (_previewObject.CoverPageUri == value)
                {
                    return;
                }

                _previewObject.CoverPageUri = value;
                CoverPage = null;
            }
        }

        public string OriginalCoverPageUrl => _previewObject.OriginalCoverPageUrl;

        public string BaseUrl => _previewObject.BaseUrl;

        public byte[] CoverPage
        {
            get => _previewObject.CoverPage;
            set
            {
                // Byte arrays are compared by reference here, so a separate array with the same
                // contents still counts as a change.
                if (_previewObject.CoverPage == value)
                {
                    return;
                }

                _previewObject.CoverPage = value;
                RaisePropertyChanged(nameof(CoverPage));
            }
        }

        #endregion
    }
}
