using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Builds a link for a document object; the link holds a login token, so it grants access and
    /// should be handled with care.
    /// </summary>
    public interface IEditingRSDService
    {
        /// <summary>
        /// Get RSD object url with token, can be used in web portal to login
        /// </summary>
        /// <param name="rsdObject">rsd server object</param>
        /// <returns>rsd url</returns>
        string GetRSDLink(RestObject rsdObject);
    }
}
