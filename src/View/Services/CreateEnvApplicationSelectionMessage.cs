using System;
using Workstation;
using Workstation.Model.Domain;
using Workstation.Model.Infrastructures;
using Workstation.Utils.Extensions;
using Workstation.Model.Domain.RestServer;

namespace Workstation.View.Services
{
    /// <summary>
    /// Create Env application selection window message
    /// </summary>
    public class CreateEnvApplicationSelectionMessage : WindowMessageCallBackBase
    {

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="ownerWindowId"></param>
        /// <param name="envApplicationSelectionText"></param>
        /// <param name="callback"></param>
        public CreateEnvApplicationSelectionMessage(string ownerWindowId, string envApplicationSelectionText, Action<RestProject> callback):base(callback)
        {
            // Only the owner id and selection text are set here; the other string properties stay
            // null unless assigned after construction.
            ParentWindowId = ownerWindowId;
            EnvApplicationSelectionText = envApplicationSelectionText;
        }

        /// <summary>
        /// ParentWindowId
        /// </summary>
        public string ParentWindowId { get; set; }

        /// <summary>
        /// DisabledApplicationToolTipText
        /// </summary>
        public string DisabledApplicationToolTipText { get; set; }

        /// <summary>
        /// EnvApplicationSelectionText
        /// </summary>
        public string EnvApplicationSelectionText { get; set; }

        /// <summary>
        /// EnvironmentCanExecute
        /// </summary>
        public string EnvironmentCanExecute { get; set; }

        /// <summary>
        /// ObjectCanExecute
        /// </summary>
        public string ObjectCanExecute { get; set; }

        /// <summary>
        /// PluginId
        /// </summary>
        public string PluginId { get; set; }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="project"></param>
        public void Execute(RestProject project)
        {
            // The project is wrapped as the only element of an object array to match the
            // Action<RestProject> callback given to the constructor; a null project still yields a
            // one-element array.
            this.Execute(new object[] { project });
        }
    }
}
