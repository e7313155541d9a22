/*
 * Holds the program's fixed values (object limits, object IDs, paths, URL templates,
 * query-parameter names and minimum server versions) together with user-facing text that is looked
 * up each time it is read. Each localized text property has an expression body, so every read
 * calls AdaptToLocalizedConstants or AdaptToLocalizedProperties. Those helpers receive the calling
 * property's own name through CallerMemberName and use it either as a key in a runtime resource
 * dictionary or as the name of a property on ILocalizedConstantsService. Both helpers go through
 * LocalizedConstantsService, which fetches the service from ViewModelLocator on first read and
 * caches it in a static field. A name that matches nothing gives an empty string, but a read with
 * no service available throws.
 */
namespace Workstation.Utils
{
    using System;
    using System.Runtime.CompilerServices;
    using ViewModel;
    using ViewModel.Services;

    public static class Constants
    {
        #region Variables for Test Automation purpose only
        /// <summary>
        /// configuration project name
        /// </summary>
        public const string CONFIGURATION_PROJECT_NAME = "Configuration Project";

        /// <summary>
        /// System Objects version property set Id
        /// </summary>
        public const string SYSTEM_OBJECTS_VERSION_PROPERTY_SET = "C02146A211D46D60C0001786395B684F";

        /// <summary>
        /// Property Number of snapshot version
        /// </summary>
        public const int AE_VERSION_PROPERTY_INDEX = 8;

        /// <summary>
        /// Property Number of lastEffective version
        /// </summary>
        public const int AE_VERSION_LAST_EFFECTIVE_PROPERTY_INDEX = 9;

        /// <summary>
        /// Property Number of target version
        /// </summary>
        public const int AE_VERSION_TARGET_PROPERTY_INDEX = 10;
        #endregion

        /// <summary>
        /// Cached service instance. It stays null until the getter first succeeds or the setter
        /// assigns it, and every read of a localized property depends on it.
        /// </summary>
        private static ILocalizedConstantsService _localizedConstantsService;

        /// <summary>
        /// The leading dot is part of the value, so it can be appended straight to a base file
        /// name.
        /// </summary>
        public static readonly string MSTRFILE_EXTENSION = ".evrelor";

        /// <summary>
        /// Unlike the const values above, this and the next three limits are plain mutable static
        /// fields. Any code can reassign them at run time, and every later reader sees the new
        /// value.
        /// </summary>
        public static int MaxObjectsSupportedForOperations = 100;

        /// <summary>
        /// Has the same value as MaxObjectsSupportedForOperations but is a separate field, so
        /// changing one does not change the other.
        /// </summary>
        public static int MAX_OBJECTS_TO_PUBLISH = 100;

        public static int MAX_OBJECTS_OPEN_PROPERTY = 20;

        /// <summary>
        /// A 32-character hex object ID, kept as text in the same form as the other IDs in this
        /// class.
        /// </summary>
        public static string PROFILES_FOLDER_ID = "84DAAC900B864173907F44B75C68FD96";

        /// <summary>
        /// Definitions constants
        /// </summary>
        public static string SCHEMA_DOMAIN = "Workstation";

        /// <summary>
        /// Definitions variable for embedded interception
        /// </summary>
        public static string DEFAULT_EMBEDDED_INTERCEPTION_PATH = "/Assets/Embedded";
        public static string WEB_ERROR_PAGE_URL = "embedded://Assets/Embedded/WebError.html";
        public static string TOOLS_CODE_URL = "local://Code/Tools";
        /// <summary>
        /// A scheme-plus-host origin with no trailing slash, so any path appended to it needs its
        /// own leading slash.
        /// </summary>
        public static string DEFAULT_FAKE_DOMAIN = "https://local.workstation.example";
        /// <summary>
        /// This value and the next both end in "?", so a query string from
        /// QueryExtensions.ToQueryString, which has no leading '?', can be concatenated directly.
        /// </summary>
        public static string DossierMobileConfigConstant = "dossier://?";
        public static string HyperMobileConfigConstant = "hypermobile://?";

        public static string OfficeAddInManifestFileName = "EVRELOR Office Add-in Manifest";
        /// <summary>
        /// A String.Format template: formatting it with "abc" gives "&lt;Id&gt;abc&lt;/Id&gt;".
        /// </summary>
        public static string OfficeAddInManifestIdTagFormat = "<Id>{0}</Id>";

        // Provide the precision of string format
        public static string HexStringFormat = "X2";

        /// <summary>
        /// Keyboard input delay time for suggest dropbox
        /// </summary>
        public static int DELAY_BINDING_CONSTANT = 400;

        /// <summary>
        /// Embedded Web File with JavaScript utility functions
        /// </summary>
        public static string JAVASCRIPT_UTILITIES_PATH = "Workstation.Assets.Embedded.JavaScript.JavaScriptUtils.js";

        /// <summary>
        /// Resolved through AdaptToLocalizedProperties, so the text comes from a property named
        /// ApplicationName on the service rather than from the resource dictionary.
        /// </summary>
        public static string ApplicationName => AdaptToLocalizedProperties();

        /// <summary>
        /// Object constants
        /// </summary>
        public static string MANAGE => AdaptToLocalizedConstants();
        /// <summary>
        /// Each read of these properties looks up a key equal to the property's own name, so
        /// reading DOCUMENTS looks up "DOCUMENTS". Renaming a property silently changes its key,
        /// and a missing key makes it return an empty string.
        /// </summary>
        public static string DOCUMENTS => AdaptToLocalizedConstants();
        public static string MY_LIBRARY => AdaptToLocalizedConstants();
        public static string RESOURCES => AdaptToLocalizedConstants();
        public static string OTHER => AdaptToLocalizedConstants();
        public static string REST_ENVIRONMENT_GROUP_NAME => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_GROUP_NAME => AdaptToLocalizedConstants();
        public static string CONNECT_TO_NEW_ENVIRONMENT => AdaptToLocalizedConstants();
        public static string CREATE_NEW_CLOUD_ENVIRONMENT => AdaptToLocalizedConstants();
        public static string MY_PERSONAL_OBJECTS_FOLDER => AdaptToLocalizedConstants();
        public static string HIDE => AdaptToLocalizedConstants();
        public static string SHOW => AdaptToLocalizedConstants();
        public static string SORTBY_CONTROL_NAME => AdaptToLocalizedConstants();
        public static string ARRANGEBY_CONTROL_NAME => AdaptToLocalizedConstants();
        public static string ADVANCED_ACL_MANAGEMENT_TITLE => AdaptToLocalizedConstants();
        public static string NoUsersFoundText => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_EXPIRED_DAYS_LEFT => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_WILL_EXPIRE_TODAY => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_WILL_EXPIRE_ONEHOUR => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_EXPIRED_ONEHOUR => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_EXPIRED_TODAY => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_EXPIRED_ONEDAY_AGO => AdaptToLocalizedConstants();
        public static string CLOUD_ENVIRONMENT_EXPIRED_AGO => AdaptToLocalizedConstants();

        public static string NEWDOSSIER_DEFAULT_NAME => AdaptToLocalizedConstants();
        public static string NEWFOLDER_DEFAULT_NAME => AdaptToLocalizedConstants();
        public static string UNTITLEDDOSSIER_NAME => AdaptToLocalizedConstants();
        public static string NEWDATASET_DEFAULT_NAME => AdaptToLocalizedConstants();

        // Dialogs constants
        public static string ERROR_CAPTION => AdaptToLocalizedConstants();
        /// <summary>
        /// Unlike ERROR_CAPTION above it, this uses AdaptToLocalizedProperties, so
        /// ILocalizedConstantsService must declare a property named exactly INFO_CAPTION, or the
        /// caption is empty.
        /// </summary>
        public static string INFO_CAPTION => AdaptToLocalizedProperties();
        public static string UNKNOWN => AdaptToLocalizedConstants();
        public static string DoNotShowThisMessage => AdaptToLocalizedConstants();
        /// <summary>
        /// This and the next property also resolve through the service interface rather than the
        /// dictionary, so their names must match properties on ILocalizedConstantsService.
        /// </summary>
        public static string OPEN_EXTERNAL_URL_CONFIRMATION => AdaptToLocalizedProperties();
        public static string OPEN_EXTERNAL_INVALID_URL_FAILED => AdaptToLocalizedProperties();
        public static string URL_CANNOT_CONNECTED => AdaptToLocalizedConstants();
        public static string OK_BUTTON_CAPTION => AdaptToLocalizedConstants();
        public static string CANCEL_BUTTON_CAPTION => AdaptToLocalizedConstants();
        public static string SAVE_PUBLISH_BUTTON_CAPTION => AdaptToLocalizedConstants();
        public static string INSERT_DOSSIER_BUTTON_CAPTION => AdaptToLocalizedConstants();
        /// <summary>
        /// The mixed-case name is itself the lookup key, so the resource entry must be spelled
        /// "LocalFilesProjectName".
        /// </summary>
        public static string LocalFilesProjectName => AdaptToLocalizedConstants();
        public static string LOCAL_FILE_ENVIRONMENT_NAME => AdaptToLocalizedConstants();
        public static string CONNECTION_EDIT_ENV_TITLE => AdaptToLocalizedConstants();
        public static string USER_NAME_INVALID_MESSAGE => AdaptToLocalizedConstants();
        public static string CHANGED_PASSWORDS_DO_NOT_MATCH => AdaptToLocalizedConstants();
        public static string LOAD_MSTRC_FILE_FAILED => AdaptToLocalizedConstants();
        public static string INVALID_ENVIRONMENT_SERVER_URL_ERROR => AdaptToLocalizedConstants();

        public static string LOGIN_SECURITY_CLOUD_FAILED => AdaptToLocalizedConstants();
        public static string RESET_SECURITY_CLOUD_PASSWORD_FAILED => AdaptToLocalizedConstants();
        public static string RESET_PASSWORD_FAILED_INVALID_EMAIL => AdaptToLocalizedConstants();
        public static string RESET_SECURITY_CLOUD_PASSWORD_SUCCESS => AdaptToLocalizedConstants();
        public static string FORGOT_PASSWORD_INVALID_EMAIL_MESSAGE => AdaptToLocalizedConstants();

        public static string CONFIRM_REPLACE_OBJECT => AdaptToLocalizedConstants();
        public static string EXISTING_OBJECT_FOUND => AdaptToLocalizedConstants();
        public static string FAILED_SAVE_OBJECT => AdaptToLocalizedConstants();
        /// <summary>
        /// Resolved through the service interface, like INFO_CAPTION, rather than through the
        /// resource dictionary.
        /// </summary>
        public static string CANNOT_PUBLISH_SELECTED_DOSSIER => AdaptToLocalizedProperties();

        public static string DO_MANIPULATION_FAILED => AdaptToLocalizedConstants();

        public static string LOAD_OBJECTS_FAILED => AdaptToLocalizedConstants();

        public static string CHANGE_CERTIFICATION_FAILED => AdaptToLocalizedConstants();
        public static string INSUFFICIENT_CERTIFICATION_PRIVILEGE => AdaptToLocalizedConstants();

        public static string CANNOT_CONNECT_WHILE_PROVISIONING => AdaptToLocalizedConstants();
        public static string TRY_OPEN_RSD_FAILED => AdaptToLocalizedConstants();
        public static string CHANGE_COVERPAGE_FAILED => AdaptToLocalizedConstants();
        public static string CANNOT_CREATE_DATASET_INFO => AdaptToLocalizedConstants();
        public static string CANNOT_CREATE_DATASET_INFO_DETAIL => AdaptToLocalizedConstants();
        public static string FAILED_PROPERTIES_UPDATE => AdaptToLocalizedConstants();
        public static string FAILED_UPDATE_ACL_WITHOUT_CHANGE => AdaptToLocalizedConstants();
        public static string COPY_TO_CLIPBOARD_FAILURE => AdaptToLocalizedConstants();
        public static string INVALID_TAB_CONTROL_INDEX => AdaptToLocalizedConstants();
        public static string INVALID_SOURCE_OBJECT => AdaptToLocalizedConstants();
        public static string INVALID_USER_OR_GROUP => AdaptToLocalizedConstants();
        public static string FAILED_TO_ADD_TRUSTEE => AdaptToLocalizedConstants();
        public static string PUBLISH_ARGUMENTS_MISSING => AdaptToLocalizedConstants();
        public static string UNPUBLISH_SUCCEED => AdaptToLocalizedConstants();
        public static string GET_PUBLISHINFO_FAILED => AdaptToLocalizedConstants();

        public static string GET_LINK_FOR => AdaptToLocalizedConstants();
        public static string GENERAL_MERGE_DATASET_WARNING => AdaptToLocalizedConstants();
        public static string NO_DATASET_SELECTED_WARNING => AdaptToLocalizedConstants();
        public static string ONE_DATASET_SELECTED_WARNING => AdaptToLocalizedConstants();

        public static string INVALID_ID_PROVIDED => AdaptToLocalizedConstants();

        public static string INVALID_VALUE_PROVIDED => AdaptToLocalizedConstants();

        public static string INVALID_ACTION_PROVIDED => AdaptToLocalizedConstants();

        public static string INVALID_LIST_PROVIDED => AdaptToLocalizedConstants();

        public static string ALL_APPLICATIONS => AdaptToLocalizedConstants();

        public static string InnerExceptionInfo => AdaptToLocalizedConstants();
        public static string PLUGIN_COMMAND_EXECUTE_ERROR => AdaptToLocalizedConstants();

        /// <summary>
        /// Session and connection constants
        /// </summary>
        public static readonly int TOOLTIP_TIMEOUT = 120000;

        /// <summary>
        /// Message Formatter constants
        /// </summary>

        public static readonly string JOINTOKEN = " > ";

        /// <summary>
        /// Messages constants
        /// </summary>
        /// <remarks>Do not follow naming convention of this project as the access string is generated by detault resource file designer class</remarks>
        private static string AdaptToLocalizedConstants([CallerMemberName] string propertyName = "")
        {
            // Reading LocalizedConstantsService can throw on first use. If the service exists but
            // its resource set is null, the null-conditional leaves runtimeResources null.
            var runtimeResources = LocalizedConstantsService.LocalizedConstantResources?.Resources;
            // A missing resource set and a missing key both fall through to string.Empty, so
            // callers never receive null from this helper.
            if (runtimeResources != null && runtimeResources.ContainsKey(propertyName))
            {
                return runtimeResources[propertyName];
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks up a public property with the caller's name on the ILocalizedConstantsService
        /// interface type, not on the runtime type of the service. GetProperty on an interface type
        /// does not search the interfaces it inherits from, so only properties declared directly on
        /// it are found.
        /// </summary>
        private static string AdaptToLocalizedProperties([CallerMemberName] string propertyName = "")
        {
            var propertyInfo = typeof(ILocalizedConstantsService).GetProperty(propertyName);
            if (propertyInfo != null)
            {
                // A null or non-string property value also becomes an empty string, because of the
                // as cast followed by the null-coalescing operator.
                return (propertyInfo.GetValue(LocalizedConstantsService) as string) ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// The getter is private and the setter is public, so outside code can only inject a
        /// service; reads happen only through the two helpers above.
        /// </summary>
        public static ILocalizedConstantsService LocalizedConstantsService
        {
            private get
            {
                // The lookup is lazy, so ViewModelLocator must be able to supply the service
                // before the first localized property is read.
                if (_localizedConstantsService == null)
                {
                    _localizedConstantsService = ViewModelLocator.LocalizedConstants;
                    if (_localizedConstantsService == null)
                    {
                        // Because the field stays null after this throw, every later read retries
                        // ViewModelLocator instead of failing permanently.
                        throw new Exception("Failed to get the localized constants service");
                    }
                }
                return _localizedConstantsService;
            }

            // Assigning replaces the cached service for all later reads. Assigning null makes the
            // next read fetch from ViewModelLocator again.
            set => _localizedConstantsService = value;
        }

        /// <summary>
        /// A String.Format template whose {0} receives the URL as the value of the url query
        /// parameter.
        /// </summary>
        public static readonly string TINY_URL_API = "https://tinyurl.com/api-create.php?url={0}";

        /// <summary>
        /// Platform Analytics Url
        /// </summary>
        public static readonly string PLATFORM_ANALYTICS_URL = "{0}/Assets/Embedded/ProjectAnalytics.html";

        /// <summary>
        /// Platform Analytics Url query parameter
        /// </summary>
        public static readonly string OBJECT_ID = "ObjectId";
        /// <summary>
        /// This and the following fields are parameter names and values that go with OBJECT_ID
        /// above.
        /// </summary>
        public static readonly string PROJECT_ID = "ProjectId";
        public static readonly string FILTER_KEY = "FilterKey";
        public static readonly string FILTER_VALUES = "FilterValues";
        public static readonly string TABLE_OF_CONTENTS_KEY = "ui.toc";
        public static readonly string LIBRARY_URL_CUSTOMIZATION_OPTIONS = "CustomizationOptions";
        public static readonly string LIBRARY_URL = "LibraryUrl";
        /// <summary>
        /// A JSON object literal with escaped quotes, meant to be passed whole as the value for
        /// TABLE_OF_CONTENTS_KEY.
        /// </summary>
        public static readonly string TABLE_OF_CONTENTS_VALUES = "{\"dockedPosition\":\"left\",\"theme\":\"light\",\"canClose\": false,\"dockChangeable\":false,\"isDocked\": true}";
        public static readonly string SHOW_FILTER_BAR = "feature.filter";
        /// <summary>
        /// The filter keys in this group are a "W" followed by 32 hex characters, while the dossier
        /// IDs are 32 hex characters with no prefix.
        /// </summary>
        public static readonly string PA_PROJECT_TELEMETRY_FILTER_KEY = "W21FA33ABA78B4212B118E01B29B40603";
        public static readonly string PA_PROJECT_TELEMETRY_DOSSIER_ID = "3741B34111E7EA4C1DE80080EFE5673E";

        public static readonly string PA_DOSSIER_TELEMETRY_FILTER_KEY = "WFB1982938F7240A48FD1A0B581168277";
        public static readonly string PA_DOSSIER_TELEMETRY_DOSSIER_ID = "02A183B411E7D6B9B1CB0080EF55FE9B";

        public static readonly string PA_LICENSE_TELEMETRY_DOSSIER_ID = "6809FF8311E883B2292A0080EF15D12F";

        public static readonly string PA_USER_ACTIVITY_FILTER_KEY = "W346BEC28AA8A4775B4F7AC6E376A4831";
        public static readonly string PA_USER_ACTIVITY_DOSSIER_ID = "26C2357811E95AEC38E00080EFF50DF7";

        public static readonly string PA_USER_ACTIVITY_TELEMETRY_FILTER_ID = "96097F72418C7DFB529E2A874931F8E6";
        public static readonly string PA_FILTER_ID = "37972F69448464CC16684D9A441B8638";

        public static readonly string REMOTE_DIAGNOSTICS_DOSSIER_ID = "74517BA511E8638108510080EFB50F2D";

        public static readonly string SEND_DIAGNOSTICS_URL = "https://remotediagnostics.cloud.example/remotediagnostics/senddossiers";

        /// <summary>
        /// Both folder paths use backslashes and start and end with a separator, so a file name can
        /// be appended directly.
        /// </summary>
        public static readonly string PLUGIN_IMAGES_PATH = "\\assets\\images\\";
        public static readonly string PLUGIN_RESOURCES_PATH = "\\assets\\i18N\\";
        /// <summary>
        /// A String.Format template: formatting it with "en" gives "strings.en.json".
        /// </summary>
        public static readonly string PLUGIN_LOCALE_FILE_FORMAT = "strings.{0}.json";
        public static readonly string MENU_SEPARATOR = "-";

        /// <summary>
        /// Minimum version of iServer that has implemented certificates api
        /// </summary>
        public static readonly Version CERTIFICATES_MIN_SERVER_VERSION = new Version(11, 0);

        /// <summary>
        /// Versions built with two parts leave Build and Revision undefined (-1), so new
        /// Version(11, 0) compares lower than new Version(11, 0, 0). That makes a two-part minimum
        /// accept any 11.0.x version.
        /// </summary>
        public static readonly Version TOPOLOGY_MIN_SERVER_VERSION = new Version(11, 0);

        public static readonly Version PUT_PROJECT_SETTING_MIN_API_VERSION = new Version(11, 0);

        public static readonly Version WEB_SERVER_MIN_VERSION = new Version(10, 11);

        public static readonly Version LICENSE_MIN_SERVER_VERSION = new Version(11, 0);

        public static readonly Version CARDS_MIN_SERVER_VERSION = new Version(11, 1);

        public static readonly Version HYPER_OFFICE_MIN_ISERVER_VERSION = new Version(11, 1);

        /// <summary>
        /// This is the only three-part minimum, so a web server at 11.1 or 11.1.199 falls below it,
        /// while 11.1.200 passes.
        /// </summary>
        public static readonly Version HYPER_OFFICE_MIN_WEBSERVER_VERSION = new Version(11, 1, 200);

        /// <summary>
        /// Equal in value to CARDS_MIN_SERVER_VERSION and HYPER_OFFICE_MIN_ISERVER_VERSION. Each
        /// Version field is paired with the display text declared below it.
        /// </summary>
        public static readonly Version Version2019 = new Version(11, 1);
        public static readonly Version Version2020 = new Version(11, 2);
        public static readonly string Version2019Text = "2019";
        public static readonly string Version2020Text = "2020";

        /// <summary>
        /// Built once, when the class is first initialized, from the current user's local
        /// application data folder. The path mixes that folder's backslashes with forward slashes.
        /// </summary>
        public static readonly string CEF_LOG_PATH = string.Format("{0}/Callavia_Inc/log/ExtensionWebView.log", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

        public static readonly string LOG_PATH = string.Format("{0}/Callavia_Inc/log/Workstation.log", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

        public static readonly string CallaVia = "CallaVia";
    }
}
