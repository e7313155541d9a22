/*
 * Builds ready-made ACL entries for the everyone group and copies an AccessControlListDataObject.
 * The copy first brings the source's group in line with its actions. It then hands the source's
 * denied and granted DTOs to a new object, whose property setters rebuild trustee fields and
 * actions from them.
 */
using System;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.ACL
{
	/// <summary>Predefined DTO objects.</summary>
    public static class ACLHelper
    {
        /// <summary>Gets the every one group granted dto.</summary>
        /// <param name="permission">The permission.</param>
        /// <returns></returns>
        public static AccessControlListDTO GetEveryOneGroupGrantedDTO(AccessPermission permission = AccessPermission.FullPermission)
        {
            // Grant entry for the everyone group; with no argument it grants
            // AccessPermission.FullPermission and is not inheritable.
            return new AccessControlListDTO()
            {
                TrusteeId = UserManagementConstants.EVERYONE_GROUP_ID,
                TrusteeName = UserManagementConstants.EVERYONE_GROUP_NAME,
                Type = TrusteeType.Group,
                Deny = false,
                Inheritable = false,
                Rights = permission
			};
        }

        /// <summary>Gets the every one group denied dto.</summary>
        /// <param name="permission">The permission.</param>
        /// <returns></returns>
        public static AccessControlListDTO GetEveryOneGroupDeniedDTO(AccessPermission permission = AccessPermission.FullPermission)
        {
            // Same trustee as the granted entry but with Deny set, so ACLDTOUniqueComparer treats
            // the two as distinct and they can stand as a pair.
            return new AccessControlListDTO()
            {
                TrusteeId = UserManagementConstants.EVERYONE_GROUP_ID,
                TrusteeName = UserManagementConstants.EVERYONE_GROUP_NAME,
                Type = TrusteeType.Group,
                Deny = true,
                Inheritable = false,
                Rights = permission
            };
        }

		/// <summary>Creates the new acl data object.</summary>
		/// <param name="originalACLDataObject">The original acl data object.</param>
		/// <returns></returns>
		public static AccessControlListDataObject CreateNewACLDataObject(AccessControlListDataObject originalACLDataObject)
		{
			if (originalACLDataObject == null)
				return null;
			var acg = originalACLDataObject.AccessActions.AccessControlGroup;
			// Assign only when out of step, because the ACLGroup setter raises change notification
			// and refreshes the source's DTOs, which are copied next.
			if (originalACLDataObject.ACLGroup != acg)
				originalACLDataObject.ACLGroup = acg;

			// Denied is set before granted, so the granted setter can subtract whatever denied
			// rights are present at that point.
			var newDataObj = new AccessControlListDataObject
			{
				DeniedACLDTO = originalACLDataObject.DeniedACLDTO,
				GrantedACLDTO = originalACLDataObject.GrantedACLDTO
			};
			// Both DTO setters return early on null and copy no trustee fields, so in that case
			// these are taken directly.
			if (newDataObj.DeniedACLDTO == null && newDataObj.GrantedACLDTO == null)
			{
				newDataObj.TrusteeType = originalACLDataObject.TrusteeType;
				newDataObj.TrusteeName = originalACLDataObject.TrusteeName;
				newDataObj.Id = originalACLDataObject.Id;
			}
			newDataObj.IsRowLevelFilterApplied = originalACLDataObject.IsRowLevelFilterApplied;
			
			return newDataObj;
		}
    }
}
