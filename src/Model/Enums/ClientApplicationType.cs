/*
 * Two application type codes, 34 and 37; zero has no member, so a default value names neither.
 */
namespace Workstation.Model.Enums
{
    /// System/applicationcontext.h - DssApplicationTypeDefine
    public enum ClientApplicationType
    {
        DSSApplicationDesktop = 34,
        DSSApplicationWorkstation = 37
    }
}
