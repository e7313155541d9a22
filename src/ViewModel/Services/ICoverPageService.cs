using System.Collections.Generic;

using Workstation.Model.Domain;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Gives the cover pages offered for preview.
    /// </summary>
    public interface ICoverPageService
    {
        /// <summary>
        /// Return a list of cover pages from the json file and url content
        /// </summary>
        /// <returns></returns>
        List<IPreviewObject> GetCoverPages();
    }
}
