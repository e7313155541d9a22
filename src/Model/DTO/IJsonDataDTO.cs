namespace Workstation.Model.DTO
{
    /// <summary>
    /// JSON payload kept as text: a response for such a type is stored in Data, not deserialized.
    /// </summary>
    public interface IJsonDataDTO : IDataDTO<string>
    {
    }
}
