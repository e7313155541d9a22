/*
 * Adds cover-page preview state to a REST object by delegating to a PreviewObject built from the
 * DTO and the environment's dossier server URL. That helper's DTO is kept in step whenever the DTO
 * is replaced.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Domain.Common;

namespace Workstation.Model.Domain.RestServer
{
    public abstract class RestPreviewObject : RestObject, IPreviewObject
    {
        private PreviewObject _previewObject;

        public RestPreviewObject(RestProject restProject, EVRELORObjectDTO dto) : base(restProject, dto)
        {
            string dossierServerUrl = restProject?.EnvironmentDTO?.DossierServerURL;
            _previewObject = new PreviewObject(dto, dossierServerUrl);
        }

        public Uri CoverPageUri
        {
            get => _previewObject.CoverPageUri;
            set
            {
                if (_previewObject.CoverPageUri == value)
                {
                    return;
                }

                _previewObject.CoverPageUri = value;
                // A new URI invalidates the downloaded image. Clearing CoverPage also raises its
                // change when an image was held.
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
                // Compares array references, not contents.
                if (_previewObject.CoverPage == value)
                {
                    return;
                }

                _previewObject.CoverPage = value;
                RaisePropertyChanged(nameof(CoverPage));
            }
        }

        public override EVRELORObjectDTO EVRELORObjectDTO
        {
            set
            {
                // The base setter validates and notifies first, so the preview never receives
                // null.
                base.EVRELORObjectDTO = value;
                _previewObject.PreviewObjectDTO = value;
            }
        }
    }
}
