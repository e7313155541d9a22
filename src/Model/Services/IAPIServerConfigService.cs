/*
 * Reads and writes project settings and quotas on the server. The reads take an optional
 * CancellationToken. The writes return a RestStatusResponse and take no token at all.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Services.Rest;

namespace Workstation.Model.Services
{
    public interface IAPIServerConfigService
    {
        Task<ProjectReferenceDTO> GetProjectReference(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));

        Task<ProjectQuotaDTO> GetProjectQuota(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// The quota is passed as a string, not a number.
        /// </summary>
        Task<RestStatusResponse> SaveProjectQuota(EnvironmentDTO envDTO, ProjectDTO projectDTO, string quota);

        Task<List<UserQuotaDTO>> GetUsersQuotas(EnvironmentDTO envDTO, ProjectDTO projectDTO, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Sets the quota for one user, named by userId, within the given project. Like the project
        /// quota, it is passed as a string.
        /// </summary>
        Task<RestStatusResponse> SetUserQuotas(EnvironmentDTO envDTO, ProjectDTO projectDTO, string quota, string userId);

        /// <summary>
        /// Takes the full list of settings along with an explicit REST API version string.
        /// </summary>
        Task<RestStatusResponse> SaveProjectReference(EnvironmentDTO envDTO, ProjectDTO projectDTO, List<ProjectSettingDTO> projectSettings, string restApiVersion);
    }
}
