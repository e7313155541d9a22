/*
 * Looks up the security roles for one project by matching the wrapped project's Id against a list
 * of per-project role entries.
 */
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.DTO;
using Workstation.Model.DTO.UserManagement;
using Workstation.ViewModel.Classes;

namespace Workstation.View.Utils
{
    public static class SecurityRolesHelper
    {
        public static List<SecurityRoleAccessDTO> GetSecurityRoleAccessDtos(List<ProjectRoleAccessDTO> projectRoleAccess, WidgetCollectionDataItem<ProjectDTO> projectDataItem)
        {
            if (projectRoleAccess == null || projectDataItem == null)
            {
                return null;
            }

            var projectDataItemId = projectDataItem.DataItem.Id;

            // Null comes back when no entry matches or the match carries no roles, and with
            // duplicate ids the first entry wins.
            return projectRoleAccess.FirstOrDefault(x => x.Id == projectDataItemId)?.SecurityRoles;
        }
    }
}
