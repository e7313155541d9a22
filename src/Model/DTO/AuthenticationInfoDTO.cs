/*
 * Lists the server's authentication modes and whether the SAML setup reports IsUsher.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Workstation.Model.DTO
{
    public class AuthenticationInfoDTO
    {
        [JsonProperty("modes")]
        public List<AuthenticationMode> AvailableAuthenticationModes { get; set; }

        /// <summary>
        /// This is a write-only sink for the saml JSON object: only its IsUsher flag is kept, and a
        /// null object leaves IsUsher unchanged.
        /// </summary>
        [JsonProperty("saml")]
        private SamlInfoDTO SamlInfo { set { if (value != null) IsUsher = value.IsUsher; } }

        public bool IsUsher { get; set; }
    }
}
