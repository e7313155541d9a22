/*
 * A DTO whose Data is a raw JSON string, with an integer Size beside it.
 */
namespace Workstation.Model.DTO
{
    public interface IPaginationJsonDataDTO : IDataDTO<string>, IDTO
    {
        int Size { get; set; }
    }
}
