using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.ViewModel.Extensions;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Model.Enums;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Reads and writes a project's cache and storage quota settings through the environment's REST
    /// API.
    /// </summary>
    public interface IProjectPropertiesService
    {
        /// <summary>
        /// Retrieves RestCacheGoverningSetting from the cloud env REST API
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <returns>RestCacheGoverningSetting</returns>
        Task<RestCacheGoverningSetting> GetCacheGoverningSetting(EnvironmentDTO env, ProjectDTO project);

        /// <summary>
        /// Uploads RestCacheGoverningSetting to the cloud env REST API
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <param name="newCacheSetting">RestCacheGoverningSetting object</param>
        /// <param name="restApiVersion">current version</param>
        /// <returns>Task</returns>
        Task SaveCacheGoverningSetting(EnvironmentDTO env, ProjectDTO project, RestCacheGoverningSetting newCacheSetting, string restApiVersion);

        /// <summary>
        /// Retrieves quota size in string
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <returns>The quota size in string</returns>
        Task<string> GetProjectQuotaSetting(EnvironmentDTO env, ProjectDTO project);

        /// <summary>
        /// Uploads project quota to the cloud env REST API
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <param name="quota">the quota size in GB string</param>
        /// <returns>Task</returns>
        Task SaveProjectQuotaSetting(EnvironmentDTO env, ProjectDTO project, string quota);

        /// <summary>
        /// Retrieves List of UserQuotaDTO from the cloud env REST API
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <returns>List of UserQuotaDTO</returns>
        Task<List<UserQuotaDTO>> GetUsersQuotaSetting(EnvironmentDTO env, ProjectDTO project);

        /// <summary>
        /// Uploads ObservableCollection of UserQuotaDataItem to the cloud env REST API
        /// </summary>
        /// <param name="env">target environment</param>
        /// <param name="project">target project</param>
        /// <param name="usersQuotaList">the observablecollection of UserQuotaDataItem objects</param>
        /// <param name="alreadyAddedUsers">the users' quota size already added by an admin</param>
        /// <returns>Task</returns>
        Task SaveUsersQuotaSetting(EnvironmentDTO env, ProjectDTO project, ObservableCollection<UserQuotaDataItem> usersQuotaList, List<UserQuotaDTO> alreadyAddedUsers);
    }
}
