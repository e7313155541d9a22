/*
 * Message for a project selection window carrying the available projects, the current selection
 * and the environment; the chosen list comes back through Execute.
 */
#region using

using System;
using System.Collections.Generic;
using Workstation.Model.DTO;

#endregion using

namespace Workstation.View.Services
{
    public class CreateProjectSelectionWindowMessage : WindowMessageCallBackBase
    {
        public CreateProjectSelectionWindowMessage(string ownerWindowId, Action<List<ProjectDTO>> callback, EnvironmentDTO envDto, List<ProjectDTO> availableProjects, List<ProjectDTO> currentSelection)
            : base(callback)
        {
            ParentWindowId = ownerWindowId;
            // Both lists are stored by reference and not copied, so any change made to them
            // through this message is also seen by the caller.
            AvailableProjects = availableProjects;
            SelectedProjects = currentSelection;
            EnvironmentDto = envDto;

        }

        public string ParentWindowId { get; set; }

        public List<ProjectDTO> AvailableProjects { get; set; }

        public List<ProjectDTO> SelectedProjects { get; set; }

        public EnvironmentDTO EnvironmentDto { get; set; }

        /// <summary>
        /// The constructor does not set this, so it stays false until assigned.
        /// </summary>
        public bool IsEditingEnv { get; set; }

        public void Execute(List<ProjectDTO> projects)
        {
            Execute(new object[] { projects });
        }
    }
}
