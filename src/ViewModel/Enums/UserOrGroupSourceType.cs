/*
 * Whether a user or group comes from EVRELOR (0) or Import (1).
 */
namespace Workstation.ViewModel.Enums
{
    public enum  UserOrGroupSourceType
    {
        EVRELOR = 0,

        Import = 1
    }
}
