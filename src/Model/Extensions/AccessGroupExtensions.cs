/*
 * Maps an access control group to a new AccessActions built from the matching predefined access
 * constant.
 */
using Workstation.Model.ACL;
using Workstation.Model.Enums;

namespace Workstation.Model.Extensions
{
    public static class AccessGroupExtensions
    {
        /// <summary>
        /// Returns the privilige access actions that map to a given access group.
        /// </summary>
        public static AccessActions GetAccessActions(this AccessControlGroup aclGroup)
        {
            switch (aclGroup)
            {
                case AccessControlGroup.Default:
                    return new AccessActions(AccessActions.DefaultAccess);
                case AccessControlGroup.Deny:
                    return new AccessActions(AccessActions.DeniedAccess);
                case AccessControlGroup.Modify:
                    return new AccessActions(AccessActions.ModifyAccess);
                case AccessControlGroup.View:
                    return new AccessActions(AccessActions.ViewAccess);
                case AccessControlGroup.FullControl:
                    return new AccessActions(AccessActions.FullControlAccess);
                default:
                    // Any group value outside the five handled cases yields null, so callers must
                    // check the result before using it.
                    return null;
            }
        }
    }
}
