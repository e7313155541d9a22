/*
 * Wraps one string payload in Data.
 */
namespace Workstation.Model.DTO.Rest
{
    public class DesktopsDataDTO
    {
        public string Data { get; set; }
    }
}
