/*
 * Login modes as numeric codes; JSON reads and writes them through EnumSerializeConverter, which
 * the attribute selects.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;
namespace Workstation.Model.DTO
{
    [JsonConverter(typeof(EnumSerializeConverter))]
    public enum AuthenticationMode
    {
        Basic = -1,
        Unknown = 0,
        Standard = 1,
        LDAP = 16,
        Warehouse = 32,
        Kerberos = 128,
        SAML = 1048576,
        Trusted = 64
    }
}
