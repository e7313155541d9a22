/*
 * Holds one access control entry read from JSON and gives it value equality. Two entries are equal
 * when all six properties match, and GetHashCode mixes those same six, so equal entries always
 * hash alike.
 */
using System;
using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.Model.DTO
{
    public class AccessControlListDTO
    {
        public bool Deny { get; set; }

        public AccessPermission Rights { get; set; }

        public string TrusteeId { get; set; }

        public string TrusteeName { get; set; }

        public bool Inheritable { get; set; }

        /// <summary>
        /// The JSON field is TrusteeSubtype, not Type.
        /// </summary>
        [JsonProperty("TrusteeSubtype")]
        public TrusteeType Type { get; set; }

        public override bool Equals(object obj)
        {
            var acl = obj as AccessControlListDTO;

            if (acl == null)
                return false;

            if (Deny != acl.Deny || Rights != acl.Rights ||
                TrusteeId != acl.TrusteeId || TrusteeName != acl.TrusteeName ||
                Inheritable != acl.Inheritable || Type != acl.Type)
                return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each field's hash is shifted left one bit and XORed into the running value; booleans
            // and enums are hashed by their string form, and a null string adds 1.
            return (((((1 << 1 ^ Deny.ToString().GetHashCode()) << 1 ^ (TrusteeId?.GetHashCode() ?? 1)) << 1 ^
                (TrusteeName?.GetHashCode() ?? 1)) << 1 ^ Inheritable.ToString().GetHashCode()) << 1 ^ 
                Rights.ToString().GetHashCode()) << 1 ^ Type.ToString().GetHashCode();
        }
    }
}
