/*
 * Contract for fetching the cover page of a preview object as raw bytes.
 */
namespace Workstation.Model.Services
{
    using System.Threading.Tasks;
    using Workstation.Model.Domain;

    public interface IPreviewObjectService
    {
        Task<byte[]> FetchCoverPage(IPreviewObject previewObject);
    }
}
