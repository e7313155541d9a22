namespace Workstation.Model
{
    /// Describes the type of a trustee
    public enum TrusteeType
    {
        User = 8704,
        Group = 8705
    }
}
