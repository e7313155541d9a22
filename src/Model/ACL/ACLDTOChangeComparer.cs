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
    public class ACLDTOChangeComparer : IEqualityComparer<AccessControlListDTO>
    {
        private static ILog _logger;

        /// <summary>Initializes a new instance of the <see cref="ACLDTOChangeComparer"/> class.</summary>
        public ACLDTOChangeComparer()
        {
            // The logger is static but assigned in each constructor, so every new instance
            // replaces the shared one.
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>Determines whether the specified objects are equal.</summary>
        /// <param name="x">The first obeject of type T that will be compared to other object</param>
        /// <param name="y">The second obeject of type T that will be compared to other object</param>
        /// <returns></returns>
        public bool Equals(AccessControlListDTO x, AccessControlListDTO y)
        {
            if (x == null || y == null)
            {
                // Two nulls also compare as not equal here, unlike the unique comparer.
                _logger.Trace(m => m("false: x ?? y == null"));

                return false;
            }

            _logger.Trace(m => m("Testing: x.Trustee: {0}, y.Trustee: {1}; x.Deny: {2}, y.Deny: {3}, x.Rights: {4}, y.Rights: {5}", x.TrusteeId, y.TrusteeId, x.Deny.ToString(), y.Deny.ToString(), x.Rights, y.Rights));

            // Matches only when trustee and Deny flag agree and the Rights differ, so it pairs an
            // entry with a changed counterpart; two identical entries count as not equal.
            bool isEqual = x.TrusteeId.Equals(y.TrusteeId) && x.Deny == y.Deny && x.Rights != y.Rights;

            _logger.Trace(m => m("{0}: x.Trustee: {1}, y.Trustee: {2}; x.Deny: {3}, y.Deny: {4}, x.Rights: {5}, y.Rights: {6}", isEqual.ToString(), x.TrusteeId, y.TrusteeId, x.Deny.ToString(), y.Deny.ToString(), x.Rights, y.Rights));

            return isEqual;
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <param name="obj">The object.</param>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public int GetHashCode(AccessControlListDTO obj)
        {
            // Hashes only TrusteeId and Deny, leaving Rights out, so entries Equals may match
            // still land in the same bucket.
            int hash = 1;

            if (obj != null)
            {
                hash = (hash << 1) ^ (obj.TrusteeId?.GetHashCode() ?? 1);
                hash = (hash << 1) ^ obj.Deny.ToString().GetHashCode();
            }

            return hash;
        }
    }
}
