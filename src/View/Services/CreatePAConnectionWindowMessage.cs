/*
 * Message for a connection window that hands the new REST environment back through Execute; one
 * constructor starts empty, and the other preloads an environment.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreatePAConnectionWindowMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// Leaves EnvironmentToLoad null and IsSendDiagnosticsConnection false; both have private
        /// setters, so only the second constructor can change them.
        /// </summary>
        public CreatePAConnectionWindowMessage( Action<RestEnvironment> callBack)
            : base(callBack)
        {
        }

        public CreatePAConnectionWindowMessage( EnvironmentDTO environmentToLoad,Action<RestEnvironment> callBack, bool isSendDiagnosticsConnection = false)
            : base(callBack)
        {           
            EnvironmentToLoad = environmentToLoad;
            IsSendDiagnosticsConnection = isSendDiagnosticsConnection;
        }

        public void Execute(RestEnvironment newEnvironment)
        {
            Execute(new object[] { newEnvironment });
        }

        public EnvironmentDTO EnvironmentToLoad { get; private set; }

        public bool IsSendDiagnosticsConnection { get; private set; }

    }
}
