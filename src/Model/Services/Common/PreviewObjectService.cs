/*
 * Fetches the raw bytes of an object's cover page through the shared HTTP service, and returns an
 * empty array without making a request when the object has no cover page address.
 */
using System;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Services.Infrastructures;

namespace Workstation.Model.Services.Common
{
    public class PreviewObjectService : IPreviewObjectService
    {
        private readonly IHttpService _httpService;

        public PreviewObjectService(IHttpService httpService)
        {
            _httpService = httpService;
        }

        public async Task<byte[]> FetchCoverPage(IPreviewObject previewObject)
        {
            if (previewObject == null)
            {
                throw new ArgumentNullException(nameof(previewObject));
            }

            var coverPageUri = previewObject.CoverPageUri;
            // A null address means there is no cover page, so the caller gets a zero-length array
            // rather than an exception.
            if (coverPageUri != null)
            {
                return await _httpService.GetBinaryArrayAsync(coverPageUri);
            }

            return new byte[] { };
        }
    }
}
