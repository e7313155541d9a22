/*
 * Three-way access decision; Default is 0, so an unset field reads as Default.
 */
namespace Workstation.Model.Enums
{
    /// DSSDataModelConstants.h - EnumDSSXMLAccessControl
    public enum AccessControl
    {
        Default = 0,
        Grant = 1,
        Deny = 2,
    }
}
