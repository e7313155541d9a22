/*
 * Access actions numbered 0 to 6 in sequence, unlike the power-of-two bits of AccessPermission.
 */
namespace Workstation.Model.Enums
{
    /// DSSDataModelConstants.h - ClientAccessActionType
    public enum AccessActionType
    {
        Browse = 0,
        Read = 1,
        Use = 2,
        Execute = 3,
        Write = 4,
        Delete = 5,
        Control = 6
    }
}
