/*
 * Security role kinds numbered 0 to 5, with CustomRole last.
 */
namespace Workstation.Model.Enums
{
    public enum SecurityRoleType
    {
        ApplicationAdmin = 0,
        Certifier = 1,
        Analyst = 2,
        Consumer = 3,
        Collaborator = 4,
        CustomRole = 5
    }
}
