/*
 * Names the kinds of user change: replacing one account field, or adding or removing a membership
 * or privilege.
 */
namespace Workstation.Model.Enums
{
    public enum UserUpdateAction
    {
        ReplaceLogin,
        ReplaceName,
        ReplaceDescription,
        ReplacePassword,
        ReplaceIsEnabled,
        ReplaceIsPasswordModifiable,
        ReplaceUseStandardAuthorization,
        ReplaceRequiresNewPassword,
        ReplaceLDAPDN,
        AddMembership,
        RemoveMembership,
        AddPrivilege,
        RemovePrivilege,
    }
}
