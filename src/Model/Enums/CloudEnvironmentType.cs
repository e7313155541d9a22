namespace Workstation.Model.Enums
{
    /// <summary>
    /// Describes the types of Environments that can be created
    /// </summary>
    public enum CloudEnvironmentType
    {
        Unknown = 0,
        Team = 1,
        Department = 2,
        Enterprise = 3,
        Debug = 4
    }
}
