using System.Collections.Generic;
using Common.Logging;
using Workstation.Model.DTO;

namespace Workstation.Model.ACL
{
    /// <summary>Comapres two <see cref="AccessControlListDTO"/> entities. The comparison of the two entities is
    /// started by their <see cref="AccessControlListDTO.TrusteeId"/> and then the comparison will be given priority
    /// to their <see cref="AccessControlListDTO.Deny"/> to make sure both white list and black list
    /// apear in pairs.
    /// </summary>
    public class ACLDTOUniqueComparer : IEqualityComparer<AccessControlListDTO>
    {
        private static ILog _logger = LogManager.GetLogger(typeof(ACLDTOUniqueComparer).FullName);

        /// <summary>Determines whether the specified objects are equal.</summary>
        /// <param name="x">The first obeject of type T that will be compared to other object</param>
        /// <param name="y">The second obeject of type T that will be compared to other object</param>
        /// <returns></returns>
        public bool Equals(AccessControlListDTO x, AccessControlListDTO y)
        {
            // The same reference, including two nulls, counts as equal.
            if (ReferenceEquals(x, y))
            {
                _logger.Trace(m => m("true: x==y"));

                return true;
            }
            if (x == null || y == null)
            {
                _logger.Trace(m => m("false: x ?? y == null"));

                return false;
            }

            // Identity is trustee plus Deny flag, so one trustee can keep one granted and one
            // denied entry side by side.
            bool isEqual = x.TrusteeId.Equals(y.TrusteeId) && x.Deny == y.Deny;

            _logger.Trace(m => m("{0}: x.Trustee: {1}, y.Trustee: {2}; x.Deny: {3}, y.Deny: {4}", isEqual.ToString(), x.TrusteeId, y.TrusteeId, x.Deny.ToString(), y.Deny.ToString()));

            return isEqual;
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <param name="obj">The object.</param>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public int GetHashCode(AccessControlListDTO obj)
        {
            int hash = 1;

            if (obj != null)
            {
                // A null TrusteeId hashes as 1. The Deny flag is hashed through its string form.
                hash = (hash << 1) ^ (obj.TrusteeId?.GetHashCode() ?? 1);
                hash = (hash << 1) ^ obj.Deny.ToString().GetHashCode();
            }

            return hash;
        }
    }
}
