using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Sets or clears certification on server objects; the same call certifies or uncertifies.
    /// </summary>
    public interface ICertifyRestObjectService
    {
        /// <summary>
        /// Certify a meta data object
        /// </summary>
        /// <param name="restObject">The object to Certify</param>
        /// <param name="willBeCertified">Meta object will be Certified or not</param>
        /// <param name="windowToken">Window token</param>
        /// <returns>true if the success, false if it's failed</returns>
        Task<bool> CertifyRestObject(RestObject restObject, bool willBeCertified, string windowToken);

        /// <summary>
        /// Certify selected objects
        /// </summary>
        /// <param name="objectsToChange">list of selected objects to certify</param>
        /// <param name="willBeCertified">True for certify, false for uncertify</param>
        /// <param name="windowToken">Window token</param>
        Task CertifyRestObjects(IEnumerable<IWorkstationObject> objectsToChange, bool willBeCertified, string windowToken);
    }
}
