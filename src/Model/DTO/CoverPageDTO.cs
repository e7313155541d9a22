/*
 * A preview object that carries only a cover page URL, which is given when it is constructed.
 */
namespace Workstation.Model.DTO
{
    public class CoverPageDTO : IPreviewObjectDTO
    {
        public string CoverPageUrl { get; set; }

        public CoverPageDTO(string coverPageURL)
        {
            CoverPageUrl = coverPageURL;
        }
    }
}
