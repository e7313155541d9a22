/*
 * Translates project settings between the UI and a REST configuration service: cache governing
 * settings, the project storage quota and per-user quotas. Read methods fetch DTOs through
 * IAPIServerConfigService and turn server units (bytes, KB, flag enums) into UI strings in MB or
 * into booleans. Save methods reverse each conversion before sending. Quota values pass through
 * GetQuotaSizeInMB and GetQuotaSizeInByte, which also map the server values -1 and 0 to the
 * localized Unlimited and DefaultQuota texts. Cache settings are read from a dictionary of project
 * settings keyed by id, and saving rebuilds four setting DTOs, or five when the library cache
 * setting is available.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.DTO;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Utils.Extensions;
using Workstation.ViewModel.Classes;

namespace Workstation.ViewModel.Services
{
    public class ProjectPropertiesService : IProjectPropertiesService
    {
        private IAPIServerConfigService _apiServerConfigService;
        private ILocalizedConstantsService _localizedConstantsService;
        /// <summary>
        /// Factor between KB and MB, used only for the report cache memory setting.
        /// </summary>
        private const int MBKBConversion = 1024;
        /// <summary>
        /// Factor between bytes and MB, used for project and user quotas, e.g. 1 MB = 1048576
        /// bytes.
        /// </summary>
        private const int MBByteConversion = 1024*1024;
        /// <summary>
        /// Server quota value that the UI shows as the localized Unlimited text, in both
        /// directions.
        /// </summary>
        private const string Unlimited = "-1";
        /// <summary>
        /// Server quota value written when the UI holds the localized DefaultQuota text.
        /// </summary>
        private const string Default = "0";

        public ProjectPropertiesService(IAPIServerConfigService apiServerConfigService, ILocalizedConstantsService localizedConstantsService)
        {
            _apiServerConfigService = apiServerConfigService;
            _localizedConstantsService = localizedConstantsService;
        }
        
        /// <summary>
        /// Fetches the project reference and turns its project settings into a
        /// RestCacheGoverningSetting; any missing or unparsable required setting makes this throw.
        /// </summary>
        public async Task<RestCacheGoverningSetting> GetCacheGoverningSetting(EnvironmentDTO env, ProjectDTO project)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");

            var projectReference = await _apiServerConfigService.GetProjectReference(env, project);

            return GetCacheSettings(projectReference);
        }

        /// <summary>
        /// Returns the project quota as a UI string: the localized Unlimited text, the localized
        /// DefaultQuota text, or a whole number of MB.
        /// </summary>
        public async Task<string> GetProjectQuotaSetting(EnvironmentDTO env, ProjectDTO project)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");

            var projectQuota = await _apiServerConfigService.GetProjectQuota(env, project);

            if (projectQuota == null)
            {
                throw new ArgumentNullException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "projectQuota");
            }

            return GetQuotaSizeInMB(projectQuota.Size);
        }

        /// <summary>
        /// Parses a byte count and rounds it to whole MB. -1 returns the Unlimited text before any
        /// division happens. Math.Round uses banker's rounding: 1572864 bytes (1.5 MB) gives 2,
        /// 786432 bytes (0.75 MB) gives 1, and 524288 bytes (0.5 MB) gives 0. A result of 0 is
        /// shown as the DefaultQuota text. Non-numeric input, including null, throws
        /// ArgumentException.
        /// </summary>
        private string GetQuotaSizeInMB(string quota)
        {   
            long quotaLong;
            if (!long.TryParse(quota, out quotaLong))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "quota");
            }

            if(quotaLong == Convert.ToInt64(Unlimited))
            {
                return _localizedConstantsService.Unlimited;
            }

            int megaBytes = (int)Math.Round((double)(quotaLong / (float)MBByteConversion));

            //returns Default if the size is less than 1 MB
            return megaBytes == 0 ? _localizedConstantsService.DefaultQuota : megaBytes.ToString();
        }

        /// <summary>
        /// Converts the UI quota text back to bytes before saving; the localized Unlimited and
        /// DefaultQuota texts become "-1" and "0".
        /// </summary>
        public async Task SaveProjectQuotaSetting(EnvironmentDTO env, ProjectDTO project, string quota)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");

            //converting quota from MB to bytes
            var quotaInByte = GetQuotaSizeInByte(quota);

            await _apiServerConfigService.SaveProjectQuota(env, project, quotaInByte);
        }

        /// <summary>
        /// Converts every returned DTO's Size from bytes to the MB display form in place, so the
        /// returned list can later serve as the baseline passed to SaveUsersQuotaSetting.
        /// </summary>
        public async Task<List<UserQuotaDTO>> GetUsersQuotaSetting(EnvironmentDTO env, ProjectDTO project)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");

            var usersQuotasList = await _apiServerConfigService.GetUsersQuotas(env, project);

            usersQuotasList.ForEach(u => { u.Size = GetQuotaSizeInMB(u.Size); });

            return usersQuotasList;
        }

        /// <summary>
        /// Builds one change list from the edited rows and the previously loaded quotas: new or
        /// resized users carry their MB size, and users no longer in the grid carry a null size.
        /// All of them are then sent to the server.
        /// </summary>
        public async Task SaveUsersQuotaSetting(EnvironmentDTO env, ProjectDTO project, ObservableCollection<UserQuotaDataItem> usersQuotaList, List<UserQuotaDTO> alreadyAddedUsers)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");

            //Additions and modifications
            var list = GetAddedAndAlteredUsers(usersQuotaList, alreadyAddedUsers);

            //Removed users
            list.AddRange(GetRemovedUsers(usersQuotaList, alreadyAddedUsers));

            await SendUserQuotaToServer(env, project, list);
        }

        /// <summary>
        /// Sends every change concurrently; WhenAll completes only after all calls finish and
        /// faults if any of them fails. Each DTO's Size is overwritten with its byte value, so the
        /// list must not be converted again afterwards.
        /// </summary>
        private async Task SendUserQuotaToServer(EnvironmentDTO env, ProjectDTO project, List<UserQuotaDTO> list)
        {
            await Task.WhenAll(list.Select(async userQuota =>
            {
                // Changing to bytes
                userQuota.Size = GetQuotaSizeInByte(userQuota.Size);

                await _apiServerConfigService.SetUserQuotas(env, project, userQuota.Size, userQuota.User.Id);
            }));
        }

        /// <summary>
        /// Reverses GetQuotaSizeInMB. The localized texts are matched before parsing, so they never
        /// reach long.TryParse. Null passes through unchanged, which is how removed users reach
        /// SetUserQuotas with no size. Example: "500" becomes 500 × 1048576 = "524288000".
        /// </summary>
        private string GetQuotaSizeInByte(string quota)
        {
            if (quota == null) return null;
            
            if (quota.Equals(_localizedConstantsService.Unlimited))
            {
                return Unlimited;
            }

            if (quota.Equals(_localizedConstantsService.DefaultQuota))
            {
                return Default;
            }

            long quotaLong;
            if (!long.TryParse(quota, out quotaLong))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "quota");
            }

            // For example 1024 MB 
            long megaBytes = (Convert.ToInt64(quotaLong) * MBByteConversion);

            var quotaInByte = megaBytes.ToString();
            return quotaInByte;
        }

        /// <summary>
        /// Selects rows with no baseline entry that has both the same user id and the same Size
        /// string. This covers brand-new users and users whose size changed. Both sides are
        /// compared as MB display text, so "1024" and "1024 " count as different.
        /// </summary>
        private List<UserQuotaDTO> GetAddedAndAlteredUsers(ObservableCollection<UserQuotaDataItem> usersQuotaList, List<UserQuotaDTO> alreadyAddedUsers)
        {
            List<UserQuotaDataItem> quotaAdditons = usersQuotaList.Where(u => !alreadyAddedUsers.Any(a => u.UserId == a.User.Id && u.Size == a.Size)).ToList();

            var list = new List<UserQuotaDTO>();

            foreach (var quotaAddition in quotaAdditons)
            {
                // Fresh DTOs are created here, so the user's rows in the grid are not changed by
                // the later byte conversion.
                list.Add(new UserQuotaDTO { Size = quotaAddition.Size, User = new OwnerDTO { Name = quotaAddition.UserName, Id = quotaAddition.UserId } });
            }

            return list;
        }

        /// <summary>
        /// Selects baseline users whose id no longer appears among the edited rows and sets their
        /// Size to null. These are the caller's own objects, so the baseline list is changed as
        /// well.
        /// </summary>
        private List<UserQuotaDTO> GetRemovedUsers(ObservableCollection<UserQuotaDataItem> usersQuotaList, List<UserQuotaDTO> alreadyAddedUsers)
        {
            var usersWithNoSizeList = alreadyAddedUsers.Where(a => !usersQuotaList.Any(u => u.UserId == a.User.Id)).ToList();
            usersWithNoSizeList.ForEach(dto => dto.Size = null);

            return usersWithNoSizeList;
        }

        /// <summary>
        /// Indexes the settings by Id; ToDictionary throws if two settings share an Id. Cache
        /// enabled, document memory and report memory are required and throw through
        /// GetProjectSetting if absent. The library cache setting is optional, so it is probed with
        /// ContainsKey, and the bookmark and subscription flags keep their default values when it
        /// is missing.
        /// </summary>
        private RestCacheGoverningSetting GetCacheSettings(ProjectReferenceDTO projectReference)
        {
            projectReference.EnsureObjectNotNull("projectReference");
            var projectSettingDict = projectReference.ProjectSettings?.ToDictionary(s => s.Id);

            var newCacheSetting = new RestCacheGoverningSetting
            {
                IsCacheEnabled = IsCacheEnabled(projectSettingDict),
                DocumentCacheMaxMemory = GetDocumentCacheMaxMemory(projectSettingDict),
                ReportCacheMaxMemory = GetReportCacheMaxMemory(projectSettingDict),
            };

            newCacheSetting.IsLibraryCacheSettingAvailable = projectSettingDict.ContainsKey(ProjectSettingId.DssServerProjectLibraryCacheType);
            if (newCacheSetting.IsLibraryCacheSettingAvailable)
            {
                newCacheSetting.IsBookmarkCacheEnabled = IsBookmarkCacheEnabled(projectSettingDict);
                newCacheSetting.IsSubscriptionCacheEnabled = IsSubscriptionCacheEnabled(projectSettingDict);
            }
            return newCacheSetting;
        }

        /// <summary>
        /// Parses both option values as enums, by name or by number; a null value fails the parse
        /// and throws. Caching counts as off only when the report option includes the DisableAll
        /// flag and the document option equals EnableNone. Any other combination reports it as on.
        /// </summary>
        private bool IsCacheEnabled(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict)
        {
            var reportCacheOptionSetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectDisableReportCaching);
            var documentCacheOptionSetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectEnableRWDCaching);

            ReportCacheOption reportCacheOption;
            if (!Enum.TryParse(reportCacheOptionSetting?.Value, out reportCacheOption))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "reportCacheOptionSetting");
            }

            DocumentCacheOption documentCacheOption;
            if (!Enum.TryParse(documentCacheOptionSetting?.Value, out documentCacheOption))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "documentCacheOptionSetting");
            }

            return !(reportCacheOption.HasFlag(ReportCacheOption.DssReportCacheDisableAll) && documentCacheOption == DocumentCacheOption.DssRWDCacheEnableNone);
        }

        /// <summary>
        /// Returned as stored, without parsing or conversion, and written back the same way by
        /// GetNewDocCacheMaxMemorySetting.
        /// </summary>
        private string GetDocumentCacheMaxMemory(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict)
        {
            var docCacheMaxMemorySetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectRWDMaxMemoryConsumption);

            // Document cache memory is stored in MB
            return docCacheMaxMemorySetting?.Value;
        }

        /// <summary>
        /// Integer division truncates: 1536 KB shows as "1", and saving it back writes 1024 KB. A
        /// non-integer value throws.
        /// </summary>
        private string GetReportCacheMaxMemory(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict)
        {
            var reportCacheMaxMemorySetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectMaxReportCacheMemConsumption);

            // Report cache memory is stored in KB, it has to be in MB before converting to UI
            int reportCacheMaxMemory;
            if (!int.TryParse(reportCacheMaxMemorySetting?.Value, out reportCacheMaxMemory))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "reportCacheMaxMemorySetting");
            }

            return (reportCacheMaxMemory / MBKBConversion).ToString();
        }

        /// <summary>
        /// Either flag turns the single UI checkbox on, while GetNewLibraryCacheSetting sets both
        /// flags when it is checked.
        /// </summary>
        private bool IsBookmarkCacheEnabled(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict)
        {
            var libraryCacheTypeSetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectLibraryCacheType);

            LibraryCacheType libraryCacheType;
            if (!Enum.TryParse(libraryCacheTypeSetting?.Value, out libraryCacheType))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "libraryCacheTypeSetting");
            }

            // Bookmark cache setting in UI relates to Library cache option Bookmark AND Shortcut
            return libraryCacheType.HasFlag(LibraryCacheType.DssLibraryCacheTypeBookmark) || libraryCacheType.HasFlag(LibraryCacheType.DssLibraryCacheTypeShortcut);
        }

        /// <summary>
        /// Only the bookmark subscription flag is tested here, although saving sets both the
        /// bookmark and shortcut subscription flags.
        /// </summary>
        private bool IsSubscriptionCacheEnabled(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict)
        {
            var libraryCacheTypeSetting = GetProjectSetting(projectSettingDict, ProjectSettingId.DssServerProjectLibraryCacheType);

            LibraryCacheType libraryCacheType;
            if (!Enum.TryParse(libraryCacheTypeSetting?.Value, out libraryCacheType))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "libraryCacheTypeSetting");
            }

            return libraryCacheType.HasFlag(LibraryCacheType.DssLibraryCacheTypeBookmarkSubscription);
        }

        /// <summary>
        /// Throws a general Exception with the localized ProjectSettingNotExist message when the id
        /// is absent, instead of returning null.
        /// </summary>
        private ProjectSettingDTO GetProjectSetting(Dictionary<ProjectSettingId, ProjectSettingDTO> projectSettingDict, ProjectSettingId id)
        {
            ProjectSettingDTO setting = null;
            if (!projectSettingDict.TryGetValue(id, out setting))
            {
                throw new Exception(string.Format(_localizedConstantsService.ProjectSettingNotExist, id));
            }

            return setting;
        }

        /// <summary>
        /// Rebuilds the cache-related settings from the UI model and saves them in one call;
        /// restApiVersion is passed through unchanged.
        /// </summary>
        public async Task SaveCacheGoverningSetting(EnvironmentDTO env, ProjectDTO project, RestCacheGoverningSetting newCacheSetting, string restApiVersion)
        {
            env.EnsureObjectNotNull("env");
            project.EnsureObjectNotNull("project");
            newCacheSetting.EnsureObjectNotNull("newCacheSetting");

            var updatedProjectSettings = GetUpdatedProjectSettings(newCacheSetting);
            await _apiServerConfigService.SaveProjectReference(env, project, updatedProjectSettings, restApiVersion);
        }

        /// <summary>
        /// The four core settings are always sent. The library cache setting is added only when it
        /// was present on load, so a project without it never receives it.
        /// </summary>
        private List<ProjectSettingDTO> GetUpdatedProjectSettings(RestCacheGoverningSetting newCacheSetting)
        {
            var newDocCacheOption = GetNewDocumentCacheOptionSetting(newCacheSetting);
            var newReportCacheOption = GetNewReportCacheOptionSetting(newCacheSetting);
            var newDocCacheMaxMemory = GetNewDocCacheMaxMemorySetting(newCacheSetting);
            var newReportCacheMaxMemory = GetNewReportCacheMaxMemorySetting(newCacheSetting);
            var updatedProjectSettings = new List<ProjectSettingDTO> {newDocCacheOption, newReportCacheOption, newDocCacheMaxMemory, newReportCacheMaxMemory};

            if (newCacheSetting.IsLibraryCacheSettingAvailable)
            {
                var newLibraryCacheSetting = GetNewLibraryCacheSetting(newCacheSetting);
                updatedProjectSettings.Add(newLibraryCacheSetting);
            }

            return updatedProjectSettings;
        }

        /// <summary>
        /// Writes 499 when caching is on and 0 when it is off; IsCacheEnabled only reads this value
        /// back as not-off when it is not EnableNone.
        /// </summary>
        private static ProjectSettingDTO GetNewDocumentCacheOptionSetting(RestCacheGoverningSetting newCacheSetting)
        {
            return new ProjectSettingDTO
            {
                Id = ProjectSettingId.DssServerProjectEnableRWDCaching,
                DataType = SettingValueType.VT_I4,
                Value = newCacheSetting.IsCacheEnabled ? 499.ToString() : 0.ToString()
            };
        }

        /// <summary>
        /// Writes 0 when caching is on and 31 when it is off, which is the inverse of the document
        /// option above.
        /// </summary>
        private static ProjectSettingDTO GetNewReportCacheOptionSetting(RestCacheGoverningSetting newCacheSetting)
        {
            return new ProjectSettingDTO
            {
                Id = ProjectSettingId.DssServerProjectDisableReportCaching,
                DataType = SettingValueType.VT_I4,
                Value = newCacheSetting.IsCacheEnabled ? 0.ToString() : 31.ToString()
            };
        }

        private static ProjectSettingDTO GetNewDocCacheMaxMemorySetting(RestCacheGoverningSetting newCacheSetting)
        {
            return new ProjectSettingDTO
            {
                Id = ProjectSettingId.DssServerProjectRWDMaxMemoryConsumption,
                DataType = SettingValueType.VT_I4,
                Value = newCacheSetting.DocumentCacheMaxMemory
            };
        }

        /// <summary>
        /// Converts the MB entry to KB, e.g. "2" becomes "2048". Non-integer input throws
        /// ArgumentException before anything is saved.
        /// </summary>
        private ProjectSettingDTO GetNewReportCacheMaxMemorySetting(RestCacheGoverningSetting newCacheSetting)
        {
            var newReportCacheMaxMemory = new ProjectSettingDTO
            {
                Id = ProjectSettingId.DssServerProjectMaxReportCacheMemConsumption,
                DataType = SettingValueType.VT_I4,
            };

            // Report cache memory is entered in MB, it has to be stored in KB
            int reportCacheMaxMemory;

            if (!int.TryParse(newCacheSetting.ReportCacheMaxMemory, out reportCacheMaxMemory))
            {
                throw new ArgumentException(_localizedConstantsService.INVALID_VALUE_PROVIDED, "ReportCacheMaxMemory");
            }

            newReportCacheMaxMemory.Value = (reportCacheMaxMemory * MBKBConversion).ToString();

            return newReportCacheMaxMemory;
        }

        /// <summary>
        /// Starts from the Reserved flag and ORs in a pair of flags for each enabled checkbox. The
        /// combined enum is written as its integer value, which Enum.TryParse on load accepts.
        /// </summary>
        private static ProjectSettingDTO GetNewLibraryCacheSetting(RestCacheGoverningSetting newCacheSetting)
        {
            var newLibraryCacheSetting = new ProjectSettingDTO
            {
                Id = ProjectSettingId.DssServerProjectLibraryCacheType,
                DataType = SettingValueType.VT_I4
            };

            var newLibraryCacheValue = LibraryCacheType.DssLibraryCacheTypeReserved;
           
            if (newCacheSetting.IsBookmarkCacheEnabled)
            {
                newLibraryCacheValue |= LibraryCacheType.DssLibraryCacheTypeBookmark | LibraryCacheType.DssLibraryCacheTypeShortcut;
            }
           
            if (newCacheSetting.IsSubscriptionCacheEnabled)
            {
                newLibraryCacheValue |= LibraryCacheType.DssLibraryCacheTypeBookmarkSubscription | LibraryCacheType.DssLibraryCacheTypeShortcutSubscription;
            }

            newLibraryCacheSetting.Value = ((int)newLibraryCacheValue).ToString();

            return newLibraryCacheSetting;
        }
    }
}
