/*
 * Extends the generated settings class with typed views over string-backed user settings: recent
 * files, recent environments, cloud management settings and a per-category message flag map are
 * each kept as JSON text in a backing setting and as a parsed object in a private cache. Loading
 * parses the backings into the caches (recent files wait for their first read), each typed setter
 * stores its value and rewrites its backing at once, and saving reserializes every cache so the
 * persisted text matches memory. The integer request timeout is exposed as a TimeSpan checked
 * against a valid range on load. Malformed JSON is logged and replaced by an empty or null value
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Workstation.Model.DTO;
using Workstation.Model.DTO.Cloud;
using Workstation.Model.Domain.Local;
using Workstation.Model.Services;
using Workstation.Model.Services.Converters;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services;
namespace Workstation.Properties
{
    //https://docs.microsoft.com/en-us/dotnet/api/system.configuration.applicationsettingsbase?view=netframework-4.7.2
    public sealed partial class Settings : ISettings
    {
        /// <summary>
        /// Static and shared by every instance; the constructor reassigns it so the JSON helpers
        /// called from OnSettingsLoaded have a logger.
        /// </summary>
        private static ILog _logger;
        /// <summary>
        /// Parsed caches of the JSON backings; null means not yet parsed, and the property getters
        /// fill them on first read.
        /// </summary>
        private List<ILocalFileInfo> _recentFiles;
        private CloudManagementSettingsDTO _cloudManager;
        private TimeSpan _clientTimeout;
        public List<EnvironmentDTO> _recentEnvironments;
        private Dictionary<MessageCategory, bool> _messageManageDictionary;


        public Settings()
        {
            _logger = LogManager.GetLogger(this.GetType().FullName);
        }
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            // Runs after the provider has filled the backing strings, so the caches are built from
            // the loaded values; recent files are left for the RecentFiles getter to parse.
            base.OnSettingsLoaded(sender, e);
            _recentEnvironments = GetRecentEnvsFromJSON(RecentEnvironmentBacking);
            _cloudManager = GetCloudSettingsFromJSON(CloudManagerBacking);
            _messageManageDictionary = GetMessageManageDictionary(MessageManageBacking);
            _clientTimeout = GetRequestTimeout(RequestTimeout);
        }

        private TimeSpan GetRequestTimeout(int timeout)
        {
            // Accepts 30 seconds to 12 hours (43200 s) inclusive and falls back to 300 otherwise;
            // for example 20 gives 5 minutes and 600 gives 10 minutes.
            if (timeout < 30 || timeout > 12 * 60 * 60)
            {
                timeout = 300;
            }
            return TimeSpan.FromSeconds(timeout);
        }
        

        public TimeSpan ClientTimeout
        {
            get => _clientTimeout;
            set
            {
                // Skips an unchanged value so the underlying RequestTimeout setting is not
                // rewritten.
                if (value == _clientTimeout)
                {
                    return;
                }
                _clientTimeout = value;
                // Stores whole seconds, truncating any fraction (90.7 s becomes 90); the range
                // check applies only when the value is read back on the next load, not here.
                RequestTimeout = (int)value.TotalSeconds;
            }
        }


        //Use to set the JSON in the Config Manager

        private void SetFilesBacking(List<ILocalFileInfo> files)
        {
            // An empty JSON array rather than an empty string, so a null list reads back as an
            // empty list.
            var fileJson = "[]";
            if (files != null)
            {
                fileJson = JsonConvert.SerializeObject(files);
            }
            RecentBacking = fileJson;
        }

        private void SetEnvBacking(List<EnvironmentDTO> environments)
        {
            var environmentJson = "[]";
            if (environments != null)
            {
                // Environments are written through FileEnvSerializationContract, while
                // GetRecentEnvsFromJSON reads them back with default serializer settings.
                environmentJson = JsonConvert.SerializeObject(environments, new JsonSerializerSettings
                {
                    ContractResolver = new FileEnvSerializationContract()
                });
            }
            RecentEnvironmentBacking = environmentJson;
        }

        private void SetCloudManagerBacking(CloudManagementSettingsDTO cloudSettings)
        {
            string cloudSettingsJson = string.Empty;
            // Settings without a usable ServerURL are stored as an empty string, which
            // GetCloudSettingsFromJSON turns back into null.
            if (cloudSettings != null && !string.IsNullOrWhiteSpace(cloudSettings.ServerURL))
            {
                cloudSettingsJson = JsonConvert.SerializeObject(cloudSettings);
            }
            CloudManagerBacking = cloudSettingsJson;
        }

        protected override void OnSettingsSaving(object sender, CancelEventArgs e)
        {
            base.OnSettingsSaving(sender, e);
            // Refreshes each backing string from its cache before the save proceeds; reading the
            // properties here also parses any cache not yet loaded, so untouched settings are
            // rewritten from their own parsed form.
            SetFilesBacking(RecentFiles);
            SetEnvBacking(RecentEnvironments);
            SetCloudManagerBacking(CloudManager);
            SetMessageManageBacking(MessageManageDictionary);
        }

        private CloudManagementSettingsDTO GetCloudSettingsFromJSON(string settingsJSON)
        {
            // Only an empty string skips parsing; on a JsonException the error is logged and null
            // is returned, the same result as having no settings.
            if (!string.IsNullOrEmpty(settingsJSON))
            {
                _logger.InfoFormat("Parsed JSON {0}", settingsJSON);
                try
                {
                    return JsonConvert.DeserializeObject<CloudManagementSettingsDTO>(settingsJSON);
                }
                catch (JsonException jex)
                {
                    _logger.Error((message) => message("Error on:{0}", "GetCloudSettingsFromJSON"), jex);
                }
            }
            return null;
        }

        private List<ILocalFileInfo> GetFileInfoFromJSON(string json)
        {
            List<ILocalFileInfo> fileInfo = null;
            if (!string.IsNullOrWhiteSpace(json))
            {
                _logger.InfoFormat("Parsed JSON {0}", json);
                try
                {
                    // The list is created before deserializing, so a JsonException leaves an empty
                    // list rather than null.
                    fileInfo = new List<ILocalFileInfo>();
                    var deserializedFileInfo = JsonConvert.DeserializeObject<List<LocalFileInfo>>(json);
                    // Each restored entry gets the local project, overwriting whatever project the
                    // JSON held.
                    deserializedFileInfo.ForEach(f => f.Project = LocalDataObjectHelper.GetLocalProject());
                    fileInfo.AddRange(deserializedFileInfo);
                }
                catch (JsonException jex)
                {
                    _logger.Error((message) => message("Error on:{0}", "GetFileInfoFromJSON"), jex);
                }
            }
            else
            {
                fileInfo = new List<ILocalFileInfo>();
            }
            return fileInfo;
        }

        private List<EnvironmentDTO> GetRecentEnvsFromJSON(string json)
        {
            List<EnvironmentDTO> environmentInfo = null;
            if (!string.IsNullOrWhiteSpace(json))
            {
                _logger.InfoFormat("Parsed JSON {0}", json);
                try
                {
                    // Same pattern as GetFileInfoFromJSON: a blank or malformed backing yields an
                    // empty list.
                    environmentInfo = new List<EnvironmentDTO>();
                    var deserializedEnvInfo = JsonConvert.DeserializeObject<List<EnvironmentDTO>>(json);
                    environmentInfo.AddRange(deserializedEnvInfo);
                }
                catch (JsonException jex)
                {
                    _logger.Error((message) => message("Error on:{0}", "GetRecentEnvsFromJSON"), jex);
                }
            }
            else
            {
                environmentInfo = new List<EnvironmentDTO>();
            }
            return environmentInfo;
        }

        public List<ILocalFileInfo> RecentFiles
        {
            get
            {
                // Parsed once; afterwards the cached list is returned, and changes made to it in
                // place reach the backing only when the settings are saved.
                if (_recentFiles == null)
                {
                    _recentFiles = GetFileInfoFromJSON(RecentBacking);
                }
                return _recentFiles;
            }

            set
            {
                // Assigning null stores null and writes "[]", so the next read reparses that into
                // a new empty list.
                _recentFiles = value;
                SetFilesBacking(_recentFiles);
            }
        }

        public List<EnvironmentDTO> RecentEnvironments
        {
            get
            {
                if (_recentEnvironments == null)
                {
                    _recentEnvironments = GetRecentEnvsFromJSON(RecentEnvironmentBacking);
                }
                return _recentEnvironments;
            }

            set
            {
                _recentEnvironments = value;
                SetEnvBacking(_recentEnvironments);
            }
        }

        public CloudManagementSettingsDTO CloudManager
        {
            get
            {
                // A null cache is reparsed on every read, so with an empty backing each read
                // returns null.
                if (_cloudManager == null)
                {
                    _cloudManager = GetCloudSettingsFromJSON(CloudManagerBacking);
                }
                return _cloudManager;
            }
            set
            {
                _cloudManager = value;
                SetCloudManagerBacking(_cloudManager);
            }
        }

        public Dictionary<MessageCategory, bool> MessageManageDictionary
        {
            // Same lazy load as the other getters, written as a null-coalescing assignment.
            get => _messageManageDictionary ?? (_messageManageDictionary = GetMessageManageDictionary(MessageManageBacking));
            set
            {
                _messageManageDictionary = value;
                this.SetMessageManageBacking(_messageManageDictionary);
            }
        }

        private Dictionary<MessageCategory, bool> GetMessageManageDictionary(string settingsJSON)
        {
            // A blank or malformed backing gives an empty dictionary.
            if (!string.IsNullOrEmpty(settingsJSON))
            {
                _logger.InfoFormat("Parsed JSON {0}", settingsJSON);
                try
                {
                    return JsonConvert.DeserializeObject<Dictionary<MessageCategory, bool>>(settingsJSON);
                }
                catch (JsonException jex)
                {
                    _logger.Error((message) => message("Error on:{0}", "GetMessageManageDictionary"), jex);
                }
            }
            return new Dictionary<MessageCategory, bool>();
        }

        private void SetMessageManageBacking(Dictionary<MessageCategory, bool> messageManageDictionary)
        {
            string messageSettingsJSON = string.Empty;
            // An empty dictionary is stored as an empty string, which reads back as an empty
            // dictionary.
            if (!messageManageDictionary.IsEmpty())
            {
                messageSettingsJSON = JsonConvert.SerializeObject(messageManageDictionary);
            }
            this.MessageManageBacking = messageSettingsJSON;
        }
    }
}
