/*
 * Wraps a cloud REST client to list cloud environments, read and change their state, extend their
 * expiration, and manage the user's sign-in session. Every request carries the cached settings in
 * _cloudSettings. SignIn and SignOut write user fields into the shared settings object, save it,
 * and then refresh that cache so later calls use the new credentials. Start, stop, restart and
 * terminate all go through ChangeEnvironmentsState, which posts the environment ids as a JSON
 * array. The SSO calls post a JSON body that carries the application key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.Enums;
using Workstation.Model.Services.Converters;
using Workstation.Model.Services.Rest;
using Workstation.ViewModel.Services;
using Workstation.Utils;

namespace Workstation.Model.Services.Cloud
{
    public class CloudManagerServices : ICloudManagerServices
    {
        private ICloudRestService _cloudService;
        /// <summary>
        /// Static, so all instances share one logger, and every constructor reassigns it using the
        /// runtime type's full name.
        /// </summary>
        private static ILog _logger;
        private ISettings _settings;
        /// <summary>
        /// Taken from settings.CloudManager at construction and read again from _settings after
        /// SignIn and SignOut save; every REST call is given this value.
        /// </summary>
        private CloudManagementSettingsDTO _cloudSettings;

        public CloudManagerServices(ICloudRestService cloudService, ISettings settings)
        {
            _cloudService = cloudService;
            _logger = LogManager.GetLogger(this.GetType().FullName);
            _settings = settings;
            _cloudSettings = settings.CloudManager;
        }

        public async Task<List<CloudEnvironmentDTO>> GetEnvironments(CancellationToken token = default(CancellationToken))
        {
            string serviceUrl = CloudManagementServicesURI.GetEnvironments;
            var nvc = new NameValueCollection();
            // The query asks the service for active environments only, sorted by name.
            nvc.Add("sortBy", "Name");
            nvc.Add("onlyActiveEnvironments", "true");
            var metaEnvInfo = await _cloudService.GetAsync<CloudEnvironmentMetaInfo>(_cloudSettings, serviceUrl, nvc, token);
            // Returns null when the service gives back no meta info.
            return metaEnvInfo?.EnvironmentList;
        }

        public async Task<Dictionary<int, CloudEnvironmentState>> GetEnvironmentsState(List<CloudEnvironmentDTO> cloudEnvironmentsToQuery, CancellationToken token = default(CancellationToken))
        {
            string serviceUrl = CloudManagementServicesURI.GetEnvironmentsState;
            // Only the ids are posted, so environments with ids 3 and 7 are sent as [3,7].
            string jsonContent = JsonConvert.SerializeObject(cloudEnvironmentsToQuery.Select(ce => ce.Id).ToArray());
            var states = await _cloudService.PostAsync<List<CloudEnvironmentDTO>>(_cloudSettings, serviceUrl, jsonContent);
            // The response is keyed by Id, so ToDictionary throws if the service returns the same
            // id twice.
            return states.ToDictionary(ce => ce.Id, ce => ce.EnvironmentState);
        }

        /// <summary>
        /// Null when no cloud settings are loaded.
        /// </summary>
        public string LogonUserName => _cloudSettings?.UserName;

        public async Task<bool> SignIn(string email, string encryptedPassword, CancellationToken token = default(CancellationToken))
        {
            // Credentials are tried on a separate settings object, so the shared settings change
            // only after a session token comes back.
            var newUser = new CloudManagementSettingsDTO(_cloudSettings);
            // assign starting values
            newUser.Email = email;
            newUser.EncryptedPassword = encryptedPassword;
            newUser.LastSignInDate = DateTime.Now;

            // A null or empty token means no session; settings are then left as they were and
            // false is returned.
            string sessionToken = await _cloudService.CreateSession(newUser, true, token);
            if (!String.IsNullOrEmpty(sessionToken))
            {
                var userDetails = await GetUserInformation(sessionToken, token);

                // session opened use new settings data
                _settings.CloudManager.Email = newUser.Email;
                // userDetails is null when the SSO call returns no body; the email then stands in
                // for the user name, so the session that was created counts as signed in.
                _settings.CloudManager.UserName = userDetails?.DisplayName ?? newUser.Email;
                _settings.CloudManager.EncryptedPassword = encryptedPassword;
                _settings.CloudManager.LastSignInDate = DateTime.Now;

                _settings.Save();
                // The cache is refreshed after saving so that later requests run as the signed-in
                // user.
                _cloudSettings = _settings.CloudManager;

                return true;
            }
            // Only Email was set on newUser, so UserName here is whatever the starting settings
            // held.
            _logger.Debug($"Unable to create cloud session for {newUser.UserName} user");
            return false;
        }

        public async Task<bool> SignOut()
        {
            // The close request still uses the current credentials because they are cleared only
            // afterwards.
            var response = await _cloudService.CloseSession(_cloudSettings);

            // clean cloud settings data
            _settings.CloudManager.UserName = null;
            _settings.CloudManager.Email = null;
            _settings.CloudManager.EncryptedPassword = null; // because current session is closed
            _settings.Save();
            _cloudSettings = _settings.CloudManager;

            // Local credentials are cleared whatever the response; the return value only reports
            // whether the close itself succeeded.
            return response.Status == RestStatus.Success;
        }

        public async Task<SSOUserDTO> GetUserInformation(string sessionToken, CancellationToken token)
        {
            // The SSO service identifies the user from the application key and the session token
            // from CreateSession.
            string content = JsonConvert.SerializeObject(new
            {
                appId = CloudRestService.APP_KEY,
                sessionToken = sessionToken
            }, new MillisDateTimeConverter());

            var userDetails = await _cloudService.SSOSystemPostAsync<SSOResponseWrapper>(_cloudSettings, CloudManagementServicesURI.UserDetails, content);
            // Null when the SSO call returns no body.
            return userDetails?.User;
        }

        public async Task<DateTime> UpdateExpirationDate(CloudEnvironmentDTO cloudEnvDto, DateTime newExpirationDate)
        {
            if (cloudEnvDto == null)
            {
                // Thrown before any request is sent.
                throw new ArgumentNullException();
            }

            string serviceUrl = CloudManagementServicesURI.UpdateExpiration;
            string jsonContent = JsonConvert.SerializeObject(new 
            {
                availableTime = newExpirationDate.ToUniversalTime()
            }, new MillisDateTimeConverter());
            // The environment id is passed to PostAsync as its own argument, apart from the JSON
            // body.
            var environmentDto = await _cloudService.PostAsync<CloudEnvironmentDTO>(_cloudSettings, serviceUrl, jsonContent, cloudEnvDto.Id);
            // Returns the expiration the server reports, which the caller should use in place of
            // the requested date.
            return environmentDto.AvailableTime;
        }

        public async Task<CloudEnvironmentState> RestartEnvironments(List<CloudEnvironmentDTO> cloudEnvironments)
        {
            // The four public operations differ only in the endpoint; the variable holds the
            // returned state, whatever its name suggests.
            var canceled = await ChangeEnvironmentsState(CloudManagementServicesURI.RestartEnvironments, cloudEnvironments);
            return canceled;
        }

        public async Task<CloudEnvironmentState> StartEnvironments(List<CloudEnvironmentDTO> cloudEnvironments)
        {
            var canceled = await ChangeEnvironmentsState(CloudManagementServicesURI.StartEnvironments, cloudEnvironments);
            return canceled;
        }

        public async Task<CloudEnvironmentState> StopEnvironments(List<CloudEnvironmentDTO> cloudEnvironments)
        {
            var canceled = await ChangeEnvironmentsState(CloudManagementServicesURI.StopEnvironments, cloudEnvironments);
            return canceled;
        }

        public async Task<CloudEnvironmentState> TerminateEnvironments(List<CloudEnvironmentDTO> cloudEnvironments)
        {
            var canceled = await ChangeEnvironmentsState(CloudManagementServicesURI.TerminateEnvironments, cloudEnvironments);
            return canceled;
        }

        private async Task<CloudEnvironmentState> ChangeEnvironmentsState(string serviceUrl, List<CloudEnvironmentDTO> cloudEnvironments)
        {
            string jsonContent = JsonConvert.SerializeObject(cloudEnvironments.Select(ce => ce.Id).ToArray());
            // The response is read as one environment, so a single state is returned even when
            // several ids are posted.
            var cloudEnvDto = await _cloudService.PostAsync<CloudEnvironmentDTO>(_cloudSettings, serviceUrl, jsonContent);
            return cloudEnvDto.EnvironmentState;
        }

        public async Task<ResetPasswordResponse> SendResetPasswordEmail(string email, CancellationToken token = default(CancellationToken))
        {
            // The email format is checked before any request, so a malformed address never reaches
            // the SSO service.
            if (!email.IsValidEmail())
            {
                throw new ArgumentException("The format of email is wrong.");
            }
            string jsonContent = JsonConvert.SerializeObject(new
            {
                appId = CloudRestService.APP_KEY,
                email = email
            }, new MillisDateTimeConverter());
            // The response is returned unchanged, so callers must inspect it to know whether the
            // email was sent.
            var response = await _cloudService.SSOSystemPostAsync<ResetPasswordResponse>(_cloudSettings, 
                                                                                         CloudManagementServicesURI.SendRestPasswordEmail, 
                                                                                         jsonContent, token);
            return response;
        }
    }
}
