/*
 * Message that opens the connection window and receives the resulting environment through its
 * callback. The constructor used decides the mode: empty, preloaded from an environment, or loaded
 * from a file location.
 */
using System;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    public class CreateConnectionWindowMessage : WindowMessageCallBackBase
    {
        string _environmentToFileLocation;
        RestEnvironment _environmentToLoad;

        /// <summary>
        /// No environment and no file location are set, so the window starts without preloaded
        /// data.
        /// </summary>
        public CreateConnectionWindowMessage(Action<RestEnvironment> callBack)
            : base(callBack)
        {

        }

        // for copy connection
        public CreateConnectionWindowMessage(RestEnvironment environmentToLoad, Action<RestEnvironment> callBack)
            : base(callBack)
        {
            _environmentToLoad = environmentToLoad;
        }

        // for auto import
        public CreateConnectionWindowMessage(string environmentToLoadFileLocation, Action<RestEnvironment> callBack)
            : base(callBack)
        {
            _environmentToFileLocation = environmentToLoadFileLocation;
        }

        public void Execute(RestEnvironment newEnvironment)
        {
            // Hands the created environment to the callback given to the constructor.
            Execute(new object[] { newEnvironment });
        }

        public string EnvironmentToLoadFileLocation
        {
            get => _environmentToFileLocation;
            set => _environmentToFileLocation = value;
        }

        /// <summary>
        /// Read-only; only the copy constructor sets it, so it is null in the other two cases.
        /// </summary>
        public RestEnvironment EnvironmentToLoad => _environmentToLoad;
    }
}
