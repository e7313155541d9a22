/*
 * Generic DTO that wraps one payload of type T in a readable and writable Data property.
 */
namespace Workstation.Model.DTO
{
    public interface IDataDTO<T> : IDTO
    {
        T Data { get; set; }
    }
}
