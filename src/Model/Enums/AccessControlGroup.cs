/*
 * Preset access groups; DefaultValue marks Custom (-2), yet a zero-filled field holds Deny (0),
 * not Custom.
 */
using System.ComponentModel;
namespace Workstation.Model.Enums
{
    [DefaultValue(AccessControlGroup.Custom)]
    /// DSSDataModelConstants.h - EnumDSSXMLAccessControlGroup 
    public enum AccessControlGroup
    {
        Custom = -2,
        Default = -1,
        Modify = 223,
        View = 199,
        Deny = 0,
        FullControl = 255
    }
}
