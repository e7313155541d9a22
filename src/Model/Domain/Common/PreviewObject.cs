/*
 * Pairs a preview DTO with an optional base URL and lazily turns the DTO's cover page URL into a
 * Uri. It caches that Uri and the cover page bytes. Assigning a different DTO clears both caches
 * without any change notification, while setting CoverPage calls RaisePropertyChanged.
 */
using System;
using Workstation.Model.Common;
using Workstation.Model.DTO;
using Workstation.Utils;

namespace Workstation.Model.Domain.Common
{
    public class PreviewObject : NotifyPropertyChangedBase, IPreviewObject
    {
        private IPreviewObjectDTO _previewObjectDTO;
        private string _baseUrl;
        private Uri _coverPageUri;
        private byte[] _coverPage;
        /// <summary>
        /// This sentinel is cached when the cover URL is neither absolute nor resolvable against
        /// the base URL. Because it is non-null, later reads stop retrying until the DTO is
        /// replaced.
        /// </summary>
        private static readonly Uri INVALID_COVERPAGE_URI = new Uri("http://InvalidUrl.com");

        public IPreviewObjectDTO PreviewObjectDTO
        {
            get
            {
                return _previewObjectDTO;
            }
            set
            {
                // The check is by reference, so assigning the same DTO again keeps the cached Uri
                // and bytes.
                if (_previewObjectDTO == value)
                {
                    return;
                }

                _previewObjectDTO = value;
                _coverPageUri = null;
                _coverPage = null;
            }
        }

        public PreviewObject(IPreviewObjectDTO dto, string baseUrl = null)
        {
            _previewObjectDTO = dto;
            _baseUrl = baseUrl;
        }

        public Uri CoverPageUri
        {
            get
            {
                // Resolution runs only when nothing is cached and the URL is non-blank. A blank
                // URL leaves the result null, and it is re-evaluated on every read.
                if (_coverPageUri == null && !string.IsNullOrWhiteSpace(OriginalCoverPageUrl))
                {
                    if (OriginalCoverPageUrl.IsValidUri())
                    {
                        _coverPageUri = new Uri(OriginalCoverPageUrl);
                    }
                    else if (OriginalCoverPageUrl.IsValidRelativeUri() && _baseUrl.IsValidUri())
                    {
                        var baseUri = new Uri(_baseUrl);
                        _coverPageUri = new Uri(baseUri, OriginalCoverPageUrl);
                    }
                    else
                    {
                        _coverPageUri = INVALID_COVERPAGE_URI;
                    }
                }

                return _coverPageUri;
            }

            set
            {
                // Assigning null makes the next read resolve the URL from the DTO again.
                this._coverPageUri = value;
            }
        }

        public string OriginalCoverPageUrl
        {
            get
            {
                return _previewObjectDTO?.CoverPageUrl;
            }
        }

        public string BaseUrl
        {
            get
            {
                return _baseUrl;
            }
        }

        public Byte[] CoverPage
        {
            get
            {
                return this._coverPage;
            }

            set
            {
                if (this._coverPage == value)
                {
                    return;
                }

                this._coverPage = value;
                RaisePropertyChanged("CoverPage");
            }
        }
    }
}
