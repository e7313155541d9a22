/*
 * Sends project configuration calls through IRestService: the project settings reference, the
 * project quota and per-user quotas. Each call takes the environment to call and the project whose
 * Id fills the URL. Each method first checks its required arguments with EnsureObjectNotNull, then
 * issues a GET, PUT or POST. SaveProjectReference chooses PUT or POST by parsing the server's API
 * version string and comparing it with Constants.PUT_PROJECT_SETTING_MIN_API_VERSION.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json;
using Workstation.Model.DTO;
using Workstation.Utils;
using Workstation.ViewModel.Services;

namespace Workstation.Model.Services.Rest
{
    public class RestAPIServerConfigService : IAPIServerConfigService
    {
        private static ILog _logger = LogManager.GetLogger(typeof(RestAPIServerConfigService).FullName);
        private IRestService _restService;
        private ILocalizedConstantsService _localizedConstantsService;

        public RestAPIServerConfigService(IRestService restService, ILocalizedConstantsService localizedConstantsService)
        {
            _restService = restService;
            _localizedConstantsService = localizedConstantsService;
        }

        public async Task<ProjectReferenceDTO> GetProjectReference(EnvironmentDTO envDTO, ProjectDTO projectDTO, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));

            return await _restService.GetAsync<ProjectReferenceDTO>(envDTO, AdminRestServicesURI.GetProjectReference, cancelToken: cancelToken, urlSegments: projectDTO.Id);
        }

        public async Task<ProjectQuotaDTO> GetProjectQuota(EnvironmentDTO envDTO, ProjectDTO projectDTO, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));

            var url = AdminRestServicesURI.GetProjectQuota;

            return await _restService.GetAsync<ProjectQuotaDTO>(envDTO, url, cancelToken: cancelToken, urlSegments: projectDTO.Id);
        }

        public async Task<RestStatusResponse> SaveProjectQuota(EnvironmentDTO envDTO, ProjectDTO projectDTO, string quota)
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));

            // Wraps the quota in Object<T> so the body serializes as {"size": quota}.
            var serializedContent = JsonConvert.SerializeObject(new Object<string>(quota));

            var url = AdminRestServicesURI.SetProjectQuota;

            return await _restService.PutAsync<RestStatusResponse>(url, envDTO, serializedContent, urlSegments: projectDTO.Id);
        }

        public async Task<List<UserQuotaDTO>> GetUsersQuotas(EnvironmentDTO envDTO, ProjectDTO projectDTO, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));

            var url = AdminRestServicesURI.GetUsersQuota;

            return await _restService.GetAsync<List<UserQuotaDTO>>(envDTO, url, cancelToken: cancelToken, urlSegments: projectDTO.Id);
        }

        public async Task<RestStatusResponse> SetUserQuotas(EnvironmentDTO envDTO, ProjectDTO projectDTO, string quota, string userId)
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));

            var serializedContent = JsonConvert.SerializeObject(new Object<string>(quota));

            var url = AdminRestServicesURI.SetUserQuota;

            // Two URL segments are passed, project id first and user id second.
            return await _restService.PutAsync<RestStatusResponse>(url, envDTO, serializedContent, urlSegments: new object[] { projectDTO.Id, userId });
        }

        public async Task<RestStatusResponse> SaveProjectReference(EnvironmentDTO envDTO, ProjectDTO projectDTO, List<ProjectSettingDTO> projectSettings, string restApiVersion)
        {
            EnsureObjectNotNull(envDTO, nameof(envDTO));
            EnsureObjectNotNull(projectDTO, nameof(projectDTO));
            EnsureObjectNotNull(projectSettings, nameof(projectSettings));

            // Wraps the list in ProjectReference<T> so the body serializes as {"projectSettings":
            // [...]}.
            var projectSettingsWrapper = new ProjectReference<List<ProjectSettingDTO>>(projectSettings);

            var jsonSerializedContent = JsonConvert.SerializeObject(projectSettingsWrapper);

            //085275: Version from api uses a major and minor version. This version is related to an API version and
            //not a product version, where we could use a BuildVersion instance

            int webVersionMajor = 0;
            int webVersionMinor = 0;

            // Example: "2.1" splits into "2" and "1" and gives 2.1, and "2.1.5" also gives 2.1
            // because only the first two parts are read. A single part such as "2", or a null
            // string, takes the else branch, so the version stays 0.0.
            var apiVersions = restApiVersion?.Split('.');
            if (apiVersions != null && apiVersions.Length > 1)
            {
                // On failure TryParse leaves 0 in its out variable, so "x.1" continues as 0.1
                // after the error is logged.
                var majorParsed = int.TryParse(apiVersions[0], out webVersionMajor);
                var minorParsed = int.TryParse(apiVersions[1], out webVersionMinor);

                if (!majorParsed || !minorParsed)
                {
                    _logger.Error(string.Format("Error parsing the major / minor web version {0} - ", restApiVersion));
                }
            }
            else
            {
                _logger.Error(string.Format("Error parsing the version {0} - Wrong format", restApiVersion));
            }

            // A version that could not be parsed compares as 0.0 or with a zero major part, so it
            // falls back to POST for any minimum above that.
            if (new Version(webVersionMajor, webVersionMinor) >= Constants.PUT_PROJECT_SETTING_MIN_API_VERSION)
            {
                return await _restService.PutAsync<RestStatusResponse>(AdminRestServicesURI.SetProjectReference, envDTO, jsonSerializedContent, urlSegments: projectDTO.Id);
            }
            return await _restService.PostAsync<RestStatusResponse>(AdminRestServicesURI.SetProjectReference, envDTO, jsonSerializedContent, urlSegments: projectDTO.Id);
        }

        /// <summary>
        /// Shared argument guard: it throws ArgumentNullException carrying the given parameter name
        /// and the localized invalid-value text.
        /// </summary>
        private void EnsureObjectNotNull(object obj, string propertyName)
        {
            if (obj == null) throw new ArgumentNullException(propertyName, _localizedConstantsService.INVALID_VALUE_PROVIDED);
        }
    }
}
