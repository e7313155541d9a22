/*
 * Membership change for a security role: AddMember (0) or RemoveMember (1).
 */
namespace Workstation.Model.Enums
{
    public enum SecurityRoleUpdateAction
    {
        AddMember = 0,
        RemoveMember = 1
    }
}
