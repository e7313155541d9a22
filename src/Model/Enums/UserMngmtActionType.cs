/*
 * User management actions numbered 0 to 3: create and edit, for users and then for groups.
 */
namespace Workstation.Model.Enums
{
	public enum UserMngmtActionType
	{
        CreateUser = 0,
        EditUser = 1,
        CreateUserGroup = 2,
        EditUserGroup = 3
	}
}
