/*
 * Keeps one shared local environment and local project for the process, so every local file built
 * elsewhere hangs off the same project.
 */
using Workstation.Model.Domain.Local;
using Workstation.Utils;

namespace Workstation.Model.Services.Local
{
    public class LocalDataObjectHelper
    {
        private static LocalEnvironment _localEnvironment = new LocalEnvironment();
        /// <summary>
        /// Static initializers run in textual order, so _localEnvironment is already set when this
        /// project is built from it.
        /// </summary>
        private static LocalProject _localProject = new LocalProject(_localEnvironment, Constants.LocalFilesProjectName);

        public static LocalEnvironment GetLocalEnvironment()
        {
            _localEnvironment.Project = _localProject;
            return _localEnvironment;
        }

        public static LocalProject GetLocalProject()
        {
            return _localProject;
        }
    }
}
