/*
 * Fills cover pages asynchronously for preview objects and updates cover pages of local files,
 * returning a bool.
 */
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;

namespace Workstation.ViewModel.Interfaces
{
    public interface ICoverPageManager
    {
        Task FillCoverPage(IPreviewObject previewObject);

        bool UpdateLocalCoverPage(LocalFileInfo previewObject);
    }
}
