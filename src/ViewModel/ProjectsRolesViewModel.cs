/*
 * Lets a user assign security roles to projects through a per-project role dropdown, with one
 * shared set of role checkboxes in Roles. Opening a project's dropdown loads that project's saved
 * roles from ProjectRoleList into the checkboxes. OK writes the checked state back into
 * ProjectRoleList and logs each change as a project Id and role Id pair in AddedRolesList or
 * RemovedRolesList, while Cancel only closes the dropdown. Because Roles is reused for every
 * project, DropDownOpenedCommand must run before a selection is edited.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using Workstation.ViewModel.Classes;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.Utils;
using System.Linq;

namespace Workstation.ViewModel
{
	public class ProjectsRolesViewModel : WorkstationViewModelBase
	{
		#region Public methods

		public List<KeyValuePair<string, string>> AddedRolesList { get; set; } = new List<KeyValuePair<string, string>>();
		public List<KeyValuePair<string, string>> RemovedRolesList { get; private set; } = new List<KeyValuePair<string, string>>();

		#endregion


		#region Constructor
		/// <summary>
		/// Projects are shown sorted by name. Each role is wrapped in a fresh
		/// SecurityRoleAccessDTO, and those instances are the ones later stored in ProjectRoleList.
		/// </summary>
		public ProjectsRolesViewModel(List<ProjectDTO> projects, List<EVRELORObjectDTO> roles)
		{
			Projects = new ObservableCollection<WidgetCollectionDataItem<ProjectDTO>>();
			projects.OrderBy(p => p.Name).ForEach(p => Projects.Add(new WidgetCollectionDataItem<ProjectDTO>(p)));

            Roles = new ObservableCollection<WidgetCollectionDataItem<SecurityRoleAccessDTO>>();
			roles.ForEach(r => Roles.Add(new WidgetCollectionDataItem<SecurityRoleAccessDTO>(new SecurityRoleAccessDTO(r))));
        }

		#endregion

		public ObservableCollection<WidgetCollectionDataItem<ProjectDTO>> Projects { get; set; }

		public ObservableCollection<WidgetCollectionDataItem<SecurityRoleAccessDTO>> Roles { get; set; }

		private List<ProjectRoleAccessDTO> _projectRoleList;
		public List<ProjectRoleAccessDTO> ProjectRoleList
		{
			// The list is created on first read, so callers never see null.
			get { return _projectRoleList ?? (_projectRoleList = new List<ProjectRoleAccessDTO>()); }
			set { _projectRoleList = value; }
		}

		#region RelayCommands
		private RelayCommand<WidgetCollectionDataItem<ProjectDTO>> _dropDownOpenedCommand;
		private RelayCommand<WidgetCollectionDataItem<ProjectDTO>> _roleListSelectionOkCommand;
		private RelayCommand<WidgetCollectionDataItem<ProjectDTO>> _roleListSelectionCancelCommand;


		public bool IsDropDownOpened { get; set; }

        public RelayCommand<WidgetCollectionDataItem<ProjectDTO>> DropDownOpenedCommand
		{
			get
			{
				return _dropDownOpenedCommand ?? (_dropDownOpenedCommand = new RelayCommand<WidgetCollectionDataItem<ProjectDTO>>(project =>
				{
					// A project with no saved entry yet leaves every checkbox cleared.
					var selectedProjectRoleAccess = ProjectRoleList.FirstOrDefault(pr => pr.Id == project.DataItem.Id);
					var isProjectRoleListNotEmpty = selectedProjectRoleAccess != null;

					// Every checkbox is reset first, so state left from another project cannot
					// carry over. Roles are then matched by Id, and Inherited and Ancestors are
					// copied from the saved entry.
					Roles.ForEach(sr =>
					{
						sr.IsSelected = false; //Uncheck all roles
						sr.DataItem.Inherited = false;//Reset the inherited
						sr.DataItem.Ancestors = null;//Reset the ancestor
																 //roles that are access for the selected project
						if (isProjectRoleListNotEmpty)
						{
							var roleAccess = selectedProjectRoleAccess.SecurityRoles.Find(tsr => tsr.Id == sr.DataItem.Id);
							if (roleAccess != null)
							{
								sr.IsSelected = true;
								sr.DataItem.Inherited = roleAccess.Inherited;
								sr.DataItem.Ancestors = roleAccess.Ancestors;
							}
						}
					});

				}));
			}
		}

		public RelayCommand<WidgetCollectionDataItem<ProjectDTO>> RoleListSelectionOkCommand
		{
			get
			{
				return _roleListSelectionOkCommand ?? (_roleListSelectionOkCommand = new RelayCommand<WidgetCollectionDataItem<ProjectDTO>>(project =>
				{
					SaveRolesToList(project);
					CloseDropDownAndRaiseProperty();
				}));
			}
		}

		private  void SaveRolesToList(WidgetCollectionDataItem<ProjectDTO> project)
		{
			var selectedProjRoleAccess = ProjectRoleList?.FirstOrDefault(pr => pr.Id == project.DataItem.Id);

			if (selectedProjRoleAccess == null)
			{
				// The first save for a project creates its entry, even if no role ends up checked.
				selectedProjRoleAccess = new ProjectRoleAccessDTO
											{
												Id = project.DataItem.Id,
												Name = project.DataItem.Name,
												Description = project.DataItem.Description,
												SecurityRoles = new List<SecurityRoleAccessDTO>()
											};
				ProjectRoleList.Add(selectedProjRoleAccess);
			}

			Roles.ForEach(role =>
			{
				// Checkbox state is compared with the saved list by role Id. A role that is both
				// checked and saved, or neither, is left alone.
				var selectedSecRole = selectedProjRoleAccess.SecurityRoles.Any(x => role.DataItem.Id == x.Id);

				//Rule#1: Get the new roles selected for given project role
				if (role.IsSelected && !selectedSecRole)
				{
					AddRolesToSelectionList(project, selectedProjRoleAccess, role);
				}
				//Rule#2: Get the updated roles selected for given project
				else if (!role.IsSelected && selectedSecRole)
				{
                    RemoveRolesFromSelectionList(project, selectedProjRoleAccess, role);
				}
                // Clearing the checkbox here leaves Roles blank for whichever project opens next.
                role.IsSelected = false;
            });
		}

		private void RemoveRolesFromSelectionList(WidgetCollectionDataItem<ProjectDTO> project, ProjectRoleAccessDTO selectedProjRoleAccess, WidgetCollectionDataItem<SecurityRoleAccessDTO> secRole)
		{
			selectedProjRoleAccess.SecurityRoles.Remove(secRole.DataItem);
			// The log is append-only: checking role R for project P in one OK and unchecking it in
			// a later OK leaves the pair (P, R) in both lists.
			RemovedRolesList.Add(new KeyValuePair<string, string>(project.DataItem.Id, secRole.DataItem.Id));
			RaisePropertyChanged(() => ProjectRoleList);
		}

		private void AddRolesToSelectionList(WidgetCollectionDataItem<ProjectDTO> project, ProjectRoleAccessDTO selectedProjRoleAccess, WidgetCollectionDataItem<SecurityRoleAccessDTO> secRole)
		{
			selectedProjRoleAccess.SecurityRoles.Add(secRole.DataItem);
			AddedRolesList.Add(new KeyValuePair<string, string>(project.DataItem.Id, secRole.DataItem.Id));
			RaisePropertyChanged(() => ProjectRoleList);
		}

		public RelayCommand<WidgetCollectionDataItem<ProjectDTO>> RoleListSelectionCancelCommand
		{
			get
			{
				// Unsaved checkbox changes are not reverted here; the next DropDownOpenedCommand
				// overwrites them.
				return _roleListSelectionCancelCommand ?? (_roleListSelectionCancelCommand = new RelayCommand<WidgetCollectionDataItem<ProjectDTO>>(p =>
				{
					CloseDropDownAndRaiseProperty();
				}));
			}
		}

		private void CloseDropDownAndRaiseProperty()
		{
			IsDropDownOpened = false;
			// IsDropDownOpened raises no notification on its own, so this explicit raise is what
			// tells the view to close.
			RaisePropertyChanged(()=>IsDropDownOpened);
		}
        #endregion

    }
}
