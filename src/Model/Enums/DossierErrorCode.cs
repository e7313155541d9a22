/*
 * Error codes are held as long because 0x8000A818 (2147526680) is larger than int's maximum.
 */
namespace Workstation.Model.Enums
{
    public enum DossierErrorCode : long
    {
        ProjectNotFound = 0x8000A818
    }
}
