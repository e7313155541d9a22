/*
 * Email notification triggers numbered 0 to 2.
 */
namespace Workstation.Model.Enums
{
    public enum EmailNotificationType
    {
        USER_CREATION = 0,
        DOSSIER_COMMENT = 1,
        DOSSIER_PUBLICATION = 2
    }
}
