/*
 * Carries the single IsUsher flag from a SAML info JSON object.
 */
namespace Workstation.Model.DTO
{
    public class SamlInfoDTO
    {
        public bool IsUsher { get; set; }
    }
}
