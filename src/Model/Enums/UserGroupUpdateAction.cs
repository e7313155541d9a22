/*
 * User group updates numbered 0 to 7: name and description replacement, then add and remove pairs
 * for membership, member and privilege.
 */
namespace Workstation.Model.Enums
{
    public enum UserGroupUpdateAction
    {
        ReplaceName = 0,
        ReplaceDescription = 1,
        AddMembership = 2,
        RemoveMembership = 3,
        AddMember = 4,
        RemoveMember = 5,
        AddPrivilege = 6,
        RemovePrivilege = 7
    }
}
