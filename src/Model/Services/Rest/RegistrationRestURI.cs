/*
 * Implements IRegistrationURI with the plain AdminRestServicesURI registration paths.
 * RegistrationConsulURI returns the GetAdmin and ControlAdmin variants of the same six entries,
 * and each property here only forwards to its constant, so code that holds the interface gets one
 * path set or the other.
 */
using Workstation.Model.Services;
using Workstation.Model.Services.Consul;
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services.Rest
{
    public class RegistrationRestURI : IRegistrationURI
    {
        public string GetRegisteredNodes { get { return AdminRestServicesURI.GetRegisteredNodes; } }

        public string GetRegisteredNode { get { return AdminRestServicesURI.GetRegisteredNode; } }

        public string GetRegisteredServices { get { return AdminRestServicesURI.GetRegisteredServices; } }

        public string GetRegisteredService { get { return AdminRestServicesURI.GetRegisteredService; } }

        public string GetRegisteredServicesMetadata { get { return AdminRestServicesURI.GetRegisteredServicesMetadata; } }

        public string ControlRegisteredService { get { return AdminRestServicesURI.ControlRegisteredService; } }
    }
}
