/*
 * Shared DTO shape for users and groups: object metadata plus a list of groups they belong to.
 */
using System.Collections.Generic;
namespace Workstation.Model.DTO.UserManagement
{
    public interface IUserOrUserGroupDTO : IMSTRObject, IDTO
    {
        List<UserGroupDTO> Memberships { get; }
    }
}
