using Workstation.Model.Domain;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Extensions
{
    /// <summary>
    /// Turns a failed connection test result into user-facing text.
    /// </summary>
    public static class ConnectionTestResultExtensions
    {
        /// <summary>
        /// Returns a localized string for the value of a ConnectionTestResultValue.  Should NOT be called for a ConnectionTestResultValue of 'Success' since this is 
        /// not an error result.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="constantsService"></param>
        /// <returns></returns>
        public static string GetConnectionErrorText(this ConnectionTestResultValue status, ILocalizedConstantsService constantsService)
        {
            switch (status)
            {
                // Both cases share one message, so users cannot tell an unreachable server from a
                // failed project listing.
                case ConnectionTestResultValue.IntelligenceServerNotAvailable:
                case ConnectionTestResultValue.ProjectsCouldNotBeRetrieved:
                    return constantsService.CONNECTION_INVALID_ISERVER;

                case ConnectionTestResultValue.InvalidSession:
                case ConnectionTestResultValue.InvalidCredentials:
                    return constantsService.CONNECTION_INVALID_CREDENTIALS;

                case ConnectionTestResultValue.RestServerNotAvailable:
                   return constantsService.CONNECTION_INVALID_REST_SERVER;
                
                case ConnectionTestResultValue.RestServerNotSupported:
                    return constantsService.CONNECTION_NOT_SUPPORTED_REST_SERVER;

                // This result is worded with the authentication-mode message, not a
                // maintenance-specific one.
                case ConnectionTestResultValue.MaintainanceModeNotSupported:
                    return constantsService.ConnectionAuthenticationModeNotSupported;

                // Any unlisted value, including Success, falls back to the generic
                // invalid-connection message.
                default:
                    return constantsService.CONNECTION_INVALID; 
            }
        }
    }
}
