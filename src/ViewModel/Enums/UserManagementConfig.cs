/*
 * Two enums: explicit codes 0 to 9 for user, group and security-role operations, and 0 to 2 for
 * which full list is meant.
 */
namespace Workstation.ViewModel.Enums
{
    public enum UserManagementObjectAction
    {
        DeleteUser = 0,

        DeleteGroup = 1,

        DeleteUsers = 2,

        AddUser = 3,

        AddGroup = 4,

        UpdateUser = 5,

        UpdateGroup = 6,

        DeleteSecurityRoles = 7,

        AddSecurityRole = 8,

        UpdateSecurityRole = 9,
    }

    public enum UserManagementOption
    {
        AllUsers = 0,
        AllGroups = 1,
        AllSecurityRoles = 2,
    }
}
