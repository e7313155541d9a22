using Workstation.Model.Domain;
using Workstation.Model.Enums;
using System.Collections.Generic;
using System.Linq;

namespace Workstation.Model.Services
{
    /// <summary>
    /// Message to be sent when environments are changed.
    /// </summary>
    public class ChangeEnvironmentMessage
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="ChangeEnvironmentMessage"/> class.
        ///  Creates a message to be broadcased when because of environment action.
        ///  Environment action is performed on a single environment.
        /// </summary>
        /// <param name="env">Environment that was actioned.</param>
        /// <param name="changeType">Type of change to environment.</param>
        public ChangeEnvironmentMessage(IWorkstationEnvironment env, EnvironmentAction changeType)
        {
            // A one-entry dictionary keyed by the environment's UniqueId, so handlers read both
            // constructors' messages the same way.
            var envs = new Dictionary<string, IWorkstationEnvironment>();
            envs.Add(env.UniqueId, env);
            WorkstationEnvironments = envs;

            // The single and multiple constructors both fill the same two properties, so a
            // receiver need not know which one built the message.
            ChangeType = changeType;
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="ChangeEnvironmentMessage"/> class.
        ///  Creates a message to be broadcased when because of environment action.
        ///  Environment action is performed on multiple environments.
        /// </summary>
        /// <param name="envs">Environment that were actioned.</param>
        /// <param name="changeType">Type of change to environments.</param>
        public ChangeEnvironmentMessage(IEnumerable<IWorkstationEnvironment> envs, EnvironmentAction changeType)
        {
            // ToDictionary throws on a duplicate UniqueId or a null key, so the environments
            // passed in must have distinct, non-null ids.
            WorkstationEnvironments = envs.ToDictionary(e => e.UniqueId);
            ChangeType = changeType;
        }

        /// <summary>
        /// Gets or sets the actioned environments, keyed by their unique id.
        /// </summary>
        public IReadOnlyDictionary<string, IWorkstationEnvironment> WorkstationEnvironments { get; set; }

        /// <summary>
        /// Gets or sets type of change to environments.
        /// </summary>
        public EnvironmentAction ChangeType { get; set; }
    }
}
