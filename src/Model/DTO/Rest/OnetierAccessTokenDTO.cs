/*
 * Holds a single Token string from a response.
 */
namespace Workstation.Model.DTO.Rest
{
    public class OnetierAccessTokenDTO
    {
        public string Token { get; set; }
    }
}
