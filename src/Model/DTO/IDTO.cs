namespace Workstation.Model.DTO
{
    /// <summary>
    /// Marks the classes and interfaces that carry server data.
    /// </summary>
    public interface IDTO
    {
    }
}
