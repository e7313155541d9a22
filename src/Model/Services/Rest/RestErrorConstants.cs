/*
 * Defines error code strings as public static fields, read through the class name, not an
 * instance.
 */
namespace Workstation.Model.Services.Rest
{
    public class RestErrorConstants
    {
        public RestErrorConstants()
        {
        }

        /// <summary>
        /// ERR001 to ERR013 run in one unbroken sequence.
        /// </summary>
        public static string ERR_APPLICATION = "ERR001";
        public static string ERR_ISERVER = "ERR002";
        public static string ERR_AUTHENTICATION = "ERR003";
        public static string ERR_RESOURCE_NOT_FOUND = "ERR004";
        public static string ERR_MISSING_REQUIRED_INFO = "ERR005";
        public static string ERR_INVALID_INPUT = "ERR006";
        public static string ERR_MISSING_REQUIRED_FIELD = "ERR007";
        /// <summary>
        /// Named without the ERR_ prefix, yet it takes the sequence's next value.
        /// </summary>
        public static string INBOX_MSG_RESULT_NOT_READY = "ERR008";
        public static string ERR_SESSION_INVALIDORTIMEOUT = "ERR009";
        public static string ERR_PROJECT_NOT_FOUND = "ERR010";
        public static string ERR_TOKEN_EXPIRED = "ERR011";
        public static string ERR_AUTHENTICATION_SESSION_NOT_FOUND = "ERR012";
        public static string ERR_ISERVER_UNREACHABLE = "ERR013";

        /// <summary>
        /// Stands apart: ERR014 to ERR019 appear nowhere here.
        /// </summary>
        public static string ERR_DASHBOARD_PROMPT_NOT_SUPPORTED = "ERR020";

        /// <summary>
        /// These use an E prefix and six digits, unlike the ERR codes above.
        /// </summary>
        public static string ERR_PUBLISH_ALREADY_PUBLISHED = "E100000";
        public static string ERR_OBJECT_NOT_FOUND = "E100001";
        public static string ERR_UNPUBLISH_NOT_PUBLISHED = "E100002";
    }
}
