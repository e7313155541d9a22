/*
 * Domain-side cover page: a settable Uri and raw bytes, plus read-only original URL and base URL
 * strings.
 */
using System;
namespace Workstation.Model.Domain
{
    public interface IPreviewObject
    {
        Uri CoverPageUri { get; set; }
        string OriginalCoverPageUrl { get; }
        string BaseUrl { get; }
        byte[] CoverPage { get; set; }
    }
}
