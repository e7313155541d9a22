/*
 * Contract for managing cloud environments for a signed-in account: signing in and out, reading
 * user information, sending a reset-password email, and listing environments. The environment DTOs
 * returned by GetEnvironments are the inputs that callers pass back into the state query, the
 * expiration update and the lifecycle operations.
 */
namespace Workstation.Model.Services.Cloud
{
    using DTO.Cloud;
    using Enums;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

	public interface ICloudManagerServices
    {
        /// <summary>
        /// Gets the log on user name.
        /// </summary>
        /// <value>
        /// The log on user name.
        /// </value>
        string LogonUserName { get; }
        
        Task<List<CloudEnvironmentDTO>> GetEnvironments(CancellationToken token = default(CancellationToken));

        /// <summary>
        /// The result is a dictionary keyed by an int, so callers match each returned state to an
        /// environment through that key rather than by position in the list.
        /// </summary>
        Task<Dictionary<int, CloudEnvironmentState>> GetEnvironmentsState(List<CloudEnvironmentDTO> cloudEnvironmentsToQuery, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Restart, start, stop and terminate each take a whole list of environments but return one
        /// CloudEnvironmentState, not one state per environment.
        /// </summary>
        Task<CloudEnvironmentState> RestartEnvironments(List<CloudEnvironmentDTO> cloudEnvironments);
       
        Task<bool> SignIn(string email, string encryptedPassword, CancellationToken token = default(CancellationToken));

        Task<bool> SignOut();
      
        Task<CloudEnvironmentState> StartEnvironments(List<CloudEnvironmentDTO> cloudEnvironments);
      
        Task<CloudEnvironmentState> StopEnvironments(List<CloudEnvironmentDTO> cloudEnvironments);
       
        Task<CloudEnvironmentState> TerminateEnvironments(List<CloudEnvironmentDTO> cloudEnvironments);
       
        /// <summary>
        /// Returns a DateTime rather than nothing, so callers read the result instead of assuming
        /// the requested date was applied.
        /// </summary>
        Task<DateTime> UpdateExpirationDate(CloudEnvironmentDTO cloudEnvDto, DateTime newExpirationDate);
        Task<SSOUserDTO> GetUserInformation(string sessionToken, CancellationToken token);
        Task<ResetPasswordResponse> SendResetPasswordEmail(string email, CancellationToken token = default(CancellationToken));
    }
}
