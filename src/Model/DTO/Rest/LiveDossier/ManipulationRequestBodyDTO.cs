using System;
using System.Linq;

namespace Workstation.Model.DTO.Rest.LiveDossier
{
    /// <summary>
    /// Request body DTO for dossier manipulations
    /// </summary>
    public class ManipulationRequestBodyDTO : IDTO
    {
        /// <summary>
        /// Task id param name
        /// </summary>
        private const string TASK_ID_TAG_NAME = "taskId";
        
        /// <summary>
        /// Attribute for saving task Id for server request
        /// </summary>
        private string _taskId;
        /// <summary>
        /// Manipulation task id for web dossier state and data loading
        /// </summary>
        public string TaskID {
            get {
                // Cached on first read; if Actions change later the task id stays the old one, and
                // a null result is fetched again next time.
                return _taskId ?? (_taskId = FetchTaskID());
            }
        }

        /// <summary>
        /// Attribute for saving web task actions
        /// </summary>
        private WebTaskActionDTO[] _actions;

        /// <summary>
        /// Gets task ID
        /// </summary>
        /// <returns></returns>
        private String FetchTaskID()
        {
            // Only the first action is consulted for the task id.
            var taskActionParameters = Actions?.FirstOrDefault()?.ActionParameters;
            if (taskActionParameters != null && taskActionParameters.ContainsKey(TASK_ID_TAG_NAME) )
            {
                return taskActionParameters[TASK_ID_TAG_NAME];
            }
            return null;
        }

        /// <summary>
        /// Web task actions
        /// </summary>
        public WebTaskActionDTO[] Actions {
            get {
                return _actions;
            }
            set {
                _actions = value;
            }
        }
    }
}
