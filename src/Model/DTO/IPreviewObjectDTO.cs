/*
 * DTO contract carrying a cover page as a URL string; the domain-side IPreviewObject holds a Uri
 * and bytes instead.
 */
namespace Workstation.Model.DTO
{
    public interface IPreviewObjectDTO
    {
        string CoverPageUrl { get; set; }
    }
}
