/*
 * Plain message holding the parent window id and the REST environment for a Consul login dialog;
 * both come from the constructor and stay settable afterwards.
 */
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateConsulLoginDialogMessage : WindowMessageBase
    {
        public CreateConsulLoginDialogMessage(string parentWindowId, RestEnvironment restEnv)
        {
            ParentWindowId = parentWindowId;
            RestEnvironment = restEnv;
        }

        public RestEnvironment RestEnvironment { get; set; }

        public string ParentWindowId { get; set; }


    }
}
