/*
 * Message holding the environment for a new security role window; the environment is fixed at
 * construction, while ParentWindowId is assigned later.
 */
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateNewSecurityRoleWindowMessage : WindowMessageBase
    {
        public CreateNewSecurityRoleWindowMessage(RestEnvironment environment)
        {
            Environment = environment;
        }

        public string ParentWindowId { get; set; }

        public RestEnvironment Environment { get; private set; }
    }
}
