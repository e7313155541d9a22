/*
 * Decides whether a user action is allowed on a workstation object. IsValidAction looks up a
 * validator by the object's subtype and the action. It falls back to a per-action map, and then to
 * a validator that allows everything. Both maps are built once, when the class's static fields are
 * initialized. The validators combine privilege checks against the object's REST project (or an
 * environment's configuration project) with access-bit checks against an object's or project's
 * access-control value, and local files pass both the all-privileges and the access checks.
 */
namespace Workstation.ViewModel.Utils
{
	using Model;
	using Model.Domain;
	using Model.Domain.Local;
	using Model.Domain.RestServer;
	using Model.Enums;
	using Model.Extensions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Workstation.Utils.Extensions;

	public static class PermissibleActionChecker
	{

		/// <summary>
		/// Validators keyed only by action, used when no subtype-specific validator exists for the
		/// subtype and action pair.
		/// </summary>
		private static Dictionary<PermissibleActions, Func<IWorkstationObject, bool>> _actionValidationFunctions = PopulateValidatorsMap();

		/// <summary>
		/// Overrides for particular subtypes; an entry here wins over the same action in the
		/// general map.
		/// </summary>
		private static Dictionary<ObjectSubtype, Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>> _actionValidationFunctionsBySubtype = PopulateSubtypeValidatorsMap();

		public static bool IsValidAction(IWorkstationObject instance, PermissibleActions action)
		{
			if (instance == null)
			{
				return false; // If no instance, no action can be valid
			}

			// The lookup never fails: an action with no validator in either map resolves to one
			// that returns true, so unmapped actions are allowed.
			var evaluator = FindValidationFunction(instance.Subtype, action);

			return evaluator(instance);
		}

		private static Func<IWorkstationObject, bool> FindValidationFunction(ObjectSubtype subtype, PermissibleActions action)
		{
			// Example: SaveAs on a ReportWritingDocument resolves to the subtype entry needing
			// CreateApplicationObjects and CreateSchemaObjects, while SaveAs on any other subtype
			// gets the general entry needing only CreateApplicationObjects.
			if (_actionValidationFunctionsBySubtype.ContainsKey(subtype))
			{
				var dictionaryForSubtype = _actionValidationFunctionsBySubtype[subtype];
				if (dictionaryForSubtype.ContainsKey(action))
				{
					return dictionaryForSubtype[action];
				}
			}

			if (_actionValidationFunctions.ContainsKey(action))
			{
				return _actionValidationFunctions[action];
			}

			return wso => true;
		}

		/******************** Utility methods ************************/


		public static bool CheckAccessControl(int objAccess, params AccessPermission[] access)
		{
			// OR-ing all requested permissions into one mask means every bit must be set: asking
			// for Write and Execute fails on an object granting only Write. Aggregate without a
			// seed throws on an empty array, so callers must pass at least one permission.
			var flagToCheck = (int)access.Aggregate((x, y) => x | y);
			return (objAccess & flagToCheck) == flagToCheck;
		}


		public static bool HasAllPrivileges(IWorkstationObject wsObject, params UserPrivilegeTypes[] privileges)
		{
			wsObject.EnsureObjectNotNull(nameof(wsObject));

			if (wsObject is ILocalFileInfo)
			{
				return true; // Local files always can do actions
			}

			// Objects inside a REST project are judged by that project's privileges; this is
			// checked before the environment case.
			var rrestProject = wsObject.Project as RestProject;
			if (rrestProject != null)
			{
				return rrestProject.Privileges.IncludesAllOf(privileges);
			}

			// An environment reached here is judged by the privileges of its configuration
			// project.
			var restEnvironment = wsObject as RestEnvironment;
			if (restEnvironment != null)
			{
				return restEnvironment.ConfigurationProject.Privileges.IncludesAllOf(privileges);
			}

			// Any other object, including a REST object with no REST project, is denied.
			return false;
		}

		/// <summary>
		/// This method has no local-file or environment case, so only a REST project's privileges
		/// can satisfy it.
		/// </summary>
		private static bool HasAnyPrivileges(IWorkstationObject wsObject, params UserPrivilegeTypes[] privileges)
		{
			wsObject.EnsureObjectNotNull(nameof(wsObject));

			var restProject = wsObject.Project as RestProject;
			if (restProject != null)
			{
				return restProject.Privileges.IncludesAnyOf(privileges);
			}

			return false;
		}

		private static Dictionary<PermissibleActions, Func<IWorkstationObject, bool>> PopulateValidatorsMap()
		{
			return new Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>
				{
					[PermissibleActions.Save] = wso => HasAccessPermissions(wso, AccessPermission.Write),
					[PermissibleActions.SaveAs] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.CreateApplicationObjects),
					[PermissibleActions.OpenInPauseMode] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.WebEditDossier),
					[PermissibleActions.MonitorEnvironment] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.MonitorEnvironment),
					[PermissibleActions.ManageEnvironment] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.ManageEnvironment),
					[PermissibleActions.EditVLDB] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.UseVLDBPropertyEditor) && HasAccessPermissions(wso, AccessPermission.Write),
					[PermissibleActions.ConfigPA] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.ConfigureServerBasic),
					[PermissibleActions.Certify] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.CanCertify),
					[PermissibleActions.EditDossier] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.WebEditDossier),
					[PermissibleActions.CreateDataset] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.CreateDatasetInWorkstation),
					[PermissibleActions.CreateApplication] =
						wso => HasAllPrivileges(wso, UserPrivilegeTypes.CreateApplicationObjects,
											UserPrivilegeTypes.CreateConfigurationObjects,
											UserPrivilegeTypes.CreateSchemaObjects, UserPrivilegeTypes.CreateShortcut),
					[PermissibleActions.CreateUserOrGroup] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.UseUserManager),
					[PermissibleActions.CreateSecurityRole] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.UseSecurityRoleManager),
					[PermissibleActions.ManageUserAndGroup] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.UseUserManager),
					[PermissibleActions.ManageSecurityRole] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.UseSecurityRoleManager),
					[PermissibleActions.ConfigureGoverning] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.ConfigureGoverning),
					[PermissibleActions.ConfigureProjectDataEngine] = wso => HasAllPrivileges(wso, UserPrivilegeTypes.ConfigureProjectBasic,
																						UserPrivilegeTypes.UseVLDBPropertyEditor),
					[PermissibleActions.EditHyperCard] = wso => HasAccessPermissions(wso, AccessPermission.Write, AccessPermission.Execute),
					[PermissibleActions.ViewHyperCard] = wso => HasAccessPermissions(wso, AccessPermission.Execute)
				};
		}

		private static Dictionary<ObjectSubtype, Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>> PopulateSubtypeValidatorsMap()
		{
			var retVal = new Dictionary<ObjectSubtype, Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>>
			{
				[ObjectSubtype.ReportWritingDocument] = new Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>()

			};

			retVal[ObjectSubtype.ReportWritingDocument][PermissibleActions.SaveAs]
				= wso => HasAllPrivileges(wso, UserPrivilegeTypes.CreateApplicationObjects, UserPrivilegeTypes.CreateSchemaObjects);

			retVal[ObjectSubtype.Folder] = new Dictionary<PermissibleActions, Func<IWorkstationObject, bool>>();
			// The && chain short-circuits, so privileges are examined only once the folder grants
			// Write; any one of the four dossier privileges is enough for the last check.
			retVal[ObjectSubtype.Folder][PermissibleActions.CreateNewDossierInFolder]
				= wso => HasAccessPermissions(wso, AccessPermission.Write)
								&& HasAllPrivileges(wso, UserPrivilegeTypes.CreateApplicationObjects, UserPrivilegeTypes.ImportEVRELORFile)
								&& HasAnyPrivileges(wso, UserPrivilegeTypes.WebCreateDossier, UserPrivilegeTypes.WebEditDossier, UserPrivilegeTypes.WebRunDossier, UserPrivilegeTypes.MobileRunDossier);

			return retVal;
		}

		private static bool HasAccessPermissions(IWorkstationObject wsObject, params AccessPermission[] access)
		{
			wsObject.EnsureObjectNotNull(nameof(wsObject));

			// The empty check comes first, which also keeps CheckAccessControl from receiving an
			// empty array.
			if (!access.Any())
			{
				return true; // If user needs no access, don't check
			}

			if (wsObject is ILocalFileInfo)
			{
				return true; // Local files always have access
			}

			// Server objects use the access-control value of their DTO; projects use the project
			// DTO's value.
			var restServerObj = wsObject as RestObject;
			if (restServerObj != null)
			{
				return CheckAccessControl(restServerObj.EVRELORObjectDTO.AccessControl, access);
			}

			var proj = wsObject as RestProject;
			if (proj != null)
			{
				return CheckAccessControl(proj.ProjectDTO.AccessControl, access);
			}

			return false;
		}
	}
}
