namespace Workstation.Model.DTO
{
    /// <summary>
    /// Marks the DTOs a server session is opened for.
    /// </summary>
    public interface ISessionDTO : IDTO
    {
    }
}
