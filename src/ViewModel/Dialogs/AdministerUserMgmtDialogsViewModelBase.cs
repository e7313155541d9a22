/*
 * Loads the security roles and projects of a server environment for user-management dialogs and
 * exposes them as a bindable ProjectsRolesViewModel. Both lookups run at the same time, and only
 * when both succeed is a new ProjectsRolesViewModel built, seeded with any preselected project
 * roles. A failure shows a localized error popup in the dialog's window and leaves the previous
 * ProjectsRolesViewModel in place.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Services;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Dialogs
{
    public class AdministerUserMgmtDialogsViewModelBase<T> : ValidateWorkstationViewModelBase<T> where T : WorkstationViewModelBase
    {
        /// <summary>
        /// Nothing in this class assigns these fields, yet InitializeProjectsAndRoles dereferences
        /// both lookup services, so they must be set before it is called.
        /// </summary>
        protected IUserManagementService _userManagementService;
        protected IAPIUserGroupsServiceLookups _apiUserGroupsServiceLookups;
        protected ILocalizedConstantsService _localizedConstantsService;
        protected CancellationTokenHelper _cancellationTokenHelper;

        public string ParentWindowId { get; set; }

        protected async Task InitializeProjectsAndRoles(Model.Domain.RestServer.RestEnvironment selectedEnvironment,
          List<ProjectRoleAccessDTO> selectedProjectRoles = null)
        {
            // This line runs before the try block, so a null environment reaches the caller as an
            // exception rather than as a popup.
            var envDto = selectedEnvironment.EnvironmentDTO;

            try
            {
                var roles = new List<EVRELORObjectDTO>();
                // Each task assigns a captured local, and those locals are read only after
                // WhenAll, so both results are complete when they are used.
                Task getRolesTask = Task.Run(async () => roles = await _apiUserGroupsServiceLookups.GetSecurityRoles(envDto));

                var projects = new List<ProjectDTO>();
                Task getProjectsTask = Task.Run(async () => projects = await _userManagementService.GetProjects(selectedEnvironment));

                // If either lookup faults, WhenAll rethrows and the catch below runs, so a
                // half-loaded view model is never published.
                await Task.WhenAll(getRolesTask, getProjectsTask);

                ProjectsRolesViewModel = new ProjectsRolesViewModel(projects, roles)
                {
                    ProjectRoleList = selectedProjectRoles
                };
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.CANNOT_GET_PROJECTS_ROLES_MESSAGE, WindowId, MessengerInstance);
            }
        }

        private ProjectsRolesViewModel _projectsRolesViewModel;
        public ProjectsRolesViewModel ProjectsRolesViewModel
        {
            get { return _projectsRolesViewModel; }
            private set
            {
                _projectsRolesViewModel = value;
                RaisePropertyChanged("ProjectsRolesViewModel");
            }
        }
    }
}
