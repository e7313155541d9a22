/*
 * Supplies the IRegistrationURI paths by mapping each property to the admin variant of the
 * matching AdminRestServicesURI constant. RegistrationRestURI implements the same six properties
 * with the non-admin constants, so a caller chooses the endpoint family by choosing the
 * implementation.
 */
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services.Consul
{
    public class RegistrationConsulURI : IRegistrationURI
    {
        public string GetRegisteredNodes { get { return AdminRestServicesURI.GetAdminRegisteredNodes; } }

        public string GetRegisteredNode { get { return AdminRestServicesURI.GetAdminRegisteredNode; } }

        public string GetRegisteredServices { get { return AdminRestServicesURI.GetAdminRegisteredServices; } }

        public string GetRegisteredService { get { return AdminRestServicesURI.GetAdminRegisteredService; } }

        public string GetRegisteredServicesMetadata { get { return AdminRestServicesURI.GetAdminRegisteredServicesMetadata; } }

        public string ControlRegisteredService { get { return AdminRestServicesURI.ControlAdminRegisteredService; } }
    }
}
