/*
 * Holds the relative paths for the cloud environment and single sign-on endpoints as static
 * strings. The paths start with a slash and carry no host, so they must be joined to a base
 * address before use.
 */
namespace Workstation.Model.Services.Cloud
{
    public static class CloudManagementServicesURI
    {
        public static string GetEnvironments = "/api/environments";
        /// <summary>
        /// Same string as GetEnvironments, so the two paths cannot be told apart by value.
        /// </summary>
        public static string CreateEnvironments = "/api/environments";
        public static string RestartEnvironments = "/api/environments/restart";
        public static string GetEnvironmentsState = "/api/environments/states";
        public static string StartEnvironments = "/api/environments/start";
        /// <summary>
        /// The {0} must be filled in first. For example, string.Format(UpdateExpiration, 42) gives
        /// /api/environments/42/updateExpirationDate.
        /// </summary>
        public static string UpdateExpiration = "/api/environments/{0}/updateExpirationDate"; 
        public static string StopEnvironments = "/api/environments/stop";
        public static string TerminateEnvironments = "/api/environments/terminate";


        public static string SignIn = "/sso/LoginUser";
        public static string SignOut = "/sso/LogoutUser";
        public static string UserDetails = "/sso/GetPerson";
        public static string SendRestPasswordEmail = "/sso/ResetPassword";
    }
}
