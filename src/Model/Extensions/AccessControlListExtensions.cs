/*
 * Converts between a flat list of ACL DTOs and data objects that each pair a granted entry with a
 * denied entry. ToACLDataObjects skips inheritable entries, groups the rest, and fills the grant
 * or deny slot of each pair. ToACLDTOs flattens the pairs back into a list. Both return an empty
 * list when given null.
 */
using System.Collections.Generic;
using Workstation.Model.ACL;
using Workstation.Model.DTO;


namespace Workstation.Model.Extensions
{
    public static class AccessControlListExtensions
    {
        public static List<AccessControlListDataObject> ToACLDataObjects(this IEnumerable<AccessControlListDTO> aclDTOs)
        {
            List<AccessControlListDataObject> targetACLDataObjects = new List<AccessControlListDataObject>();
            if (aclDTOs != null)
            {
                // Find corresponding grant data objects.
                foreach (AccessControlListDTO aclDTO in aclDTOs)
                {
                    if (aclDTO.Inheritable == true)
                    {
                        // Ignore, only direct permissions are supported.
                        continue;
                    }

                    // Find matching ACL from the list.
                    AccessControlListDataObject targetACLDataObject = targetACLDataObjects.Find(
                        delegate (AccessControlListDataObject p)
                        {
                            // Whether a DTO belongs to an existing pair is decided by the data
                            // object's own Equals when it is given a DTO. A newly created, still
                            // empty data object is added to the list before it is filled, so later
                            // DTOs are matched against it after the first one is stored.
                            return p.Equals(aclDTO);
                        });

                    // Create, if not found.
                    if (targetACLDataObject == null)
                    {
                        targetACLDataObject = new AccessControlListDataObject();
                        targetACLDataObjects.Add(targetACLDataObject);
                    }

                    // Update the grant or deny rights.
                    if (aclDTO.Deny == true)
                    {
                        // A later deny DTO that matches the same pair overwrites the earlier one.
                        // Grants are handled the same way in the else branch.
                        targetACLDataObject.DeniedACLDTO = aclDTO;
                    }
                    else
                    {
                        targetACLDataObject.GrantedACLDTO = aclDTO;
                    }
                }
            }
            return targetACLDataObjects;
        }

        /// <summary>
        /// Each pair yields at most two DTOs, grant before deny. After a round trip through
        /// ToACLDataObjects, inheritable entries are gone, and so are duplicates that were
        /// overwritten.
        /// </summary>
        public static List<AccessControlListDTO> ToACLDTOs(this IEnumerable<AccessControlListDataObject> aclDataObjects)
        {
            List<AccessControlListDTO> aclDTOs = new List<AccessControlListDTO>();

            if (aclDataObjects != null)
            {
                foreach (AccessControlListDataObject aclDataObject in aclDataObjects)
                {
                    if (aclDataObject.GrantedACLDTO != null)
                    {
                        aclDTOs.Add(aclDataObject.GrantedACLDTO);
                    }

                    if (aclDataObject.DeniedACLDTO != null)
                    {
                        aclDTOs.Add(aclDataObject.DeniedACLDTO);
                    }
                }
            }

            return aclDTOs;
        }
    }
}
