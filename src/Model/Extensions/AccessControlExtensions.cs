using Workstation.Model.Enums;

namespace Workstation.Model.Extensions
{
    public static class AccessControlExtensions
    {
        /// <summary>
        /// Refreshes the AccessControl object based on the isUpdate and isDenied flags.
        /// </summary>
        public static AccessControl RefreshAccessControl(this AccessControl originalValue, bool isUpdate, bool isDenied)
        {
            // Without isUpdate the value passes through unchanged, whatever isDenied is.
            if (isUpdate)
                originalValue = isDenied ?  AccessControl.Deny : AccessControl.Grant;
            return originalValue;
        }

        /// <summary>
        /// Alternates the access control between Default, Grant, and Deny.
        /// </summary>
        public static AccessControl AlternateNext(this AccessControl originalValue)
        {
            // The cycle goes Default to Grant to Deny and back to Default; any other value is
            // returned as is.
            switch (originalValue)
            {
                case AccessControl.Default:
                    originalValue = AccessControl.Grant;
                    break;
                case AccessControl.Grant:
                    originalValue = AccessControl.Deny;
                    break;
                case AccessControl.Deny:
                    originalValue = AccessControl.Default;
                    break;
            }
            return originalValue;
        }
    }
}
