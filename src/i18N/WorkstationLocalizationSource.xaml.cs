/*
 * Supplies localized user-interface text from a WPF resource dictionary whose entries come from
 * its markup at construction. Almost every public property is a getter that calls the private
 * Resource helper without a key, so the compiler passes the property's own name and that name is
 * the dictionary key. A handful of getters pass ApplicationName as a formatting argument, and
 * three return another property's value instead of their own entry. Nothing is cached, so entries
 * that ResetResources overwrites are seen by the next read. Several members return null, an empty
 * string or a fixed literal without touching the dictionary.
 */
namespace Workstation.i18N
{
    using Utils;
    using System.Windows;
    using System.Runtime.CompilerServices;
    using ViewModel.Managers;
    using ViewModel.Services;
    using System;
    using System.Linq;

    /// <summary>
    /// for string resource biding
    /// </summary>
    public partial class WorkstationLocalizationSource : ResourceDictionary, ILocalizedConstantsService
    {
        /// <summary>
        /// Must run before any text is read: every getter and both public lookup methods depend on
        /// entries that exist only once the markup has been loaded here.
        /// </summary>
        public WorkstationLocalizationSource() 
        {
            // Loads the entries declared in the markup half of this partial class into the
            // dictionary. Without it every lookup finds nothing and yields null, and the getters
            // that pass ApplicationName throw from string.Format because the format text is null.
            InitializeComponent();
        }

        /// <summary>
        /// Resolves an enum value through its localization key rather than through a property, so
        /// enum text never goes through Resource and comes back without formatting, placeholders
        /// included.
        /// </summary>
        public string GetLocalizedEnumDescription(Enum enumValue)
        {
            // GetLocalizationKey decides the key; the markup must hold an entry under exactly the
            // key it yields for each value, or the lookup below misses.
            string key = enumValue.GetLocalizationKey();
            // An absent key gives null from the indexer and a non-string entry gives null from the
            // cast, so a missing translation shows up as null rather than as an exception.
            return this[key] as string;
        }

        /// <summary>
        /// Returns an empty string on every call and reads no entry, so nothing from the dictionary
        /// reaches callers through this method.
        /// </summary>
        public string GetMessageBundle()
        {
            return string.Empty;
        }

        /// <summary>
        /// Get the internationalized resource of the specified name
        /// </summary>
        /// <param name="propertyName">the resource key defaults to the resource name if not provided</param>
        /// <param name="args">optional formatting arguments for the resource string</param>
        /// <returns>an internationalized resource</returns>
        private string Resource([CallerMemberName] string propertyName = "", params object[] args)
        {
            // propertyName arrives as the calling property's name because no getter passes it; a
            // read of MOVEMENU, for instance, looks up the key MOVEMENU. Renaming a property
            // therefore makes it read a different entry unless the markup key is renamed with it.
            string resource = this[propertyName] as string;
            // Getters that pass nothing hand over the zero-length array the compiler builds for
            // params, and IsEmpty picks between returning the text unchanged and formatting it.
            // Traced example: if the entry under QUITMENU were Quit {0} and ApplicationName
            // returned App, QUITMENU passes a one-element array holding App and gets Quit App.
            // With arguments present, a missing or non-string entry makes string.Format throw
            // ArgumentNullException, and a placeholder such as {1} with only one argument throws
            // FormatException.
            return args.IsEmpty() ? resource : string.Format(resource, args);
        }

        /// <summary>
        /// Reads no dictionary entry and returns the same literal on every call, so neither the
        /// markup nor ResetResources can change it.
        /// </summary>
        public string LocaleName
        {
            get
            {
                return "Base class should not be triggered";  
                   
            }
        }

        /// <summary>
        /// Object to retrieve localized constants from service
        /// </summary>
        public ILocalizedResources LocalizedConstantResources
        {
            // Returns null on every read; code using this through ILocalizedConstantsService must
            // check for null, and handing the value to ResetResources changes nothing.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the given set's entries over this dictionary's entries of the same key, so the
        /// properties read the new text; keys the set lacks keep their text. A null set changes
        /// nothing.
        /// </summary>
        public void ResetResources(ILocalizedResources localizedResources)
        {
            // ToList copies the entries before the first write, and each write goes through the
            // indexer setter, which replaces the value of an existing key and adds a key the
            // dictionary lacked, so a set may also bring in new keys. A set whose Resources is
            // null is skipped as well. If the set yields one key twice, the value written last
            // stays. A value that is not a string is stored anyway, and the cast in Resource then
            // turns it into null for the property of that name.
            localizedResources?.Resources?.ToList().ForEach(p => this[p.Key] = p.Value);
        }

        /// <summary>
        /// Ignores pluginManager and returns null without loading anything, so plugin strings never
        /// enter this dictionary through this method, and passing its result to ResetResources
        /// changes nothing.
        /// </summary>
        public ILocalizedResources LoadPluginStringResources(IPluginManager pluginManager)
        {
            return null;
        }

        /// <summary>
        /// Get the globalization service for accessing micro services
        /// </summary>
        public IGlobalizationService GlobalizationService
        {
            // Returns null on every read, so this class offers callers no globalization service to
            // reach.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Get the localized description from the local string resources by the key
        /// </summary>
        /// <param name="key">the key for the localized description</param>
        /// <returns>the localized description for the key</returns>
        public string GetLocalizedDescription(string key)
        {
            // Does the same lookup as Resource but with a caller-chosen key and no formatting, so
            // it can read entries that have no property here, and it returns null for an absent or
            // non-string entry.
            return this[key] as string;
        }

        #region ApplicationName
        /// <summary>
        /// Read under the key ApplicationName. Seven getters pass its text as their only formatting
        /// argument, and INFO_CAPTION and CONNECTION_WELCOME_TITLE return it outright, so editing
        /// this one entry changes all of them.
        /// </summary>
        public string ApplicationName => Resource();
        #endregion
        #region Library
        /// <summary>
        /// Each getter written this way passes no key, so its key is its own name exactly as
        /// spelled and cased; region names only group the code and play no part in the key.
        /// </summary>
        public string MANAGE => Resource();
        public string DOCUMENTS => Resource();
        public string OTHER => Resource();
        public string MY_LIBRARY => Resource();
        public string RESOURCES => Resource();
        /// <summary>
        /// REST_ENVIRONMENT_GROUP_NAME and CLOUD_ENVIRONMENT_GROUP_NAME are distinct keys, and
        /// every read repeats the dictionary lookup, so the value reflects the entry as it stands
        /// at the moment of the read.
        /// </summary>
        public string REST_ENVIRONMENT_GROUP_NAME => Resource();
        public string CLOUD_ENVIRONMENT_GROUP_NAME => Resource();
        public string CONNECT_TO_NEW_ENVIRONMENT => Resource();
        public string CREATE_NEW_CLOUD_ENVIRONMENT => Resource();
        public string MY_PERSONAL_OBJECTS_FOLDER => Resource();
        #endregion

        #region Main Menu
        /// <summary>
        /// HIDE and SHOW are two separate entries; nothing here switches between them, so choosing
        /// which text to show is left to the caller.
        /// </summary>
        public string HIDE => Resource();
        public string SHOW => Resource();
        public string FILEMENU => Resource();
        #region Create New
        public string EDITENVIRONMENTMENU => Resource();
        /// <summary>
        /// Names in this block mix Pascal case with upper case and underscores; both styles are
        /// keys verbatim, so the markup must carry UpdateProjectSelectionMenu and
        /// EDITENVIRONMENTMENU in exactly these forms.
        /// </summary>
        public string UpdateProjectSelectionMenu => Resource();
        /// <summary>
        /// A failure text returned as stored; any placeholder it holds stays unfilled because
        /// Resource receives no arguments here.
        /// </summary>
        public string UpdateProjectSelectionFailed => Resource();
        public string REMOVEENVIRONMENTMENU => Resource();
        public string ADDENVIRONMENTMENU => Resource();
        #endregion

        #region Connection
        public string CONNECTMENU => Resource();
        public string ConnectToConsulMenu => Resource();
        public string DisconnectMenu => Resource();
        public string ExitMaintenanceModeMenu => Resource();
        #endregion

        #region File 
        /// <summary>
        /// Dossiers_NEW also returns this property's value, so the single NEWDOSSIERMENU entry
        /// supplies both texts.
        /// </summary>
        public string NEWDOSSIERMENU => Resource();
        public string NewHyperCardMenu => Resource();

        public string NEWCHARTMENU => Resource();

        public string NEWGRIDMENU => Resource();

        public string NEWDATASETMENU => Resource();

        public string NEWFOLDERMENU => Resource();
        public string NEWFOLDER_FROMOBJ_MENU => Resource();
        public string NEWFOLDER_FROMITEMS_MENU => Resource();

        /// <summary>
        /// Passes the interpolated application name as the one element of args while leaving
        /// propertyName to the compiler, so the key is still NEWWORKSTATIONMENU. If the
        /// ApplicationName entry is missing, interpolating null yields an empty string, so {0} is
        /// filled with nothing instead of an exception being raised.
        /// </summary>
        public string NEWWORKSTATIONMENU => Resource(args: $"{this.ApplicationName}");

        public string NEWAPPLICATIONMENU => Resource();

        public string OPENLOCALDOSSIERMENU => Resource();
        public string GETINFOMENU => Resource();
        public string COPYTOMENU => Resource();
        public string MOVEMENU => Resource();
        public string RENAMEMENU => Resource();
        public string DELETEMENU => Resource();
        public string OPENMENU => Resource();
        public string OpenDossierInPauseModeMenu => Resource();
        public string OpenInBrowserMenuText => Resource();
        public string RemoveFromLibraryMenuText => Resource();
        
        public string CLOSEWINDOWMENU => Resource();

        /// <summary>
        /// Each read performs two lookups, one for ApplicationName inside the interpolation and one
        /// for QUITMENU, and then formats; the result is rebuilt every time and never stored.
        /// </summary>
        public string QUITMENU => Resource(args: $"{this.ApplicationName}");
        public string CopyLink => Resource();
        public string Copy => Resource();
        #endregion

        #region File sub Menu
        /// <summary>
        /// COPIED, COPYMENU and Copy are three separate keys; similar names never share an entry.
        /// </summary>
        public string COPIED => Resource();

        public string NEWDOSSIER_FROM_MENU => Resource();

        public string GET_LINK_MENU => Resource();

        public string SEND_TO_LIBRARIES_MENU => Resource();

        public string LibraryAccessMenu => Resource();

        public string MANAGE_SECURITY_ACCESS_MENU => Resource();

        public string DOWNLOAD_EVRELOR_FILE_MENU => Resource();

        public string SHARE_OBJECT_MENU => Resource();

        public string EXPORT_TO_PDF => Resource();

        public string CERTIFY => Resource();

        public string DECERTIFY => Resource();

        public string NEWDOSSIER_FROM_CLIENT_OBJECT_MENU => Resource();
        public string NewHyperCardFromDatasetMenu => Resource();

        public string NEWDOSSIER_FROM_CLIENT_OBJECT_COUNTS_MENU => Resource();
        public string EDIT_DATASET_MENU => Resource();

        public string REFRESH_DATASET_MENU => Resource();

        public string SCHEDULE_DATASET_MENU => Resource();
        public string OpenScriptMenu => Resource();
        public string DownloadScriptMenu => Resource();
        public string UploadScriptMenu => Resource();
        /// <summary>
        /// DownloadScriptFailed, OpenScriptFailed and the later script failure texts come back as
        /// stored; Resource formats nothing for them, so any placeholders are filled by whoever
        /// displays them.
        /// </summary>
        public string DownloadScriptFailed => Resource();
        public string OpenScriptFailed => Resource();
        public string UnknownFileExtension => Resource();
        public string GetScriptContentFailed => Resource();
        public string SaveScriptContentFailed => Resource();
        #endregion

        #region Edit
        public string EDITMENU => Resource();

        public string COPYMENU => Resource();

        public string PASTEMENU => Resource();

        public string SELECTALLMENU => Resource();
        #endregion

        #region Insert
        public string INSERTMENU => Resource();

        public string BROWSEOBJECTS_MENU => Resource();
        public string InsertDatasetMenu => Resource();
        public string ImportNewDatasetMenu => Resource();
        public string ImportExistingDatasetMenu => Resource();
        public string ImportExistingObjectMenu => Resource();
        #endregion

        /// <summary>
        /// FORMATMENU sits outside any inner region but is resolved the same way, by its own name.
        /// </summary>
        public string FORMATMENU => Resource();
        #region View
        public string VIEWMENU => Resource();

        public string SMARTMODEMENU => Resource();
        public string FOLDERMODEMENU => Resource();

        public string ASICONSMENU => Resource();

        public string ASLISTMENU => Resource();

        public string ARRANGEBYMENU => Resource();

        public string SORTBYMENU => Resource();
        #endregion

        public string WINDOWMENU => Resource();
        public string BRINGFRONTMENU => Resource();
        /// <summary>
        /// If the stored text has no {0}, string.Format ignores the extra argument and returns the
        /// text unchanged, so adding or removing the placeholder in the markup needs no change
        /// here.
        /// </summary>
        public string DOWNLOAD_R_MENU => Resource(args: $"{this.ApplicationName}");
        #region Help
        public string HELPMENU => Resource();

        /// <summary>
        /// A block-bodied getter still reports ONLINEHELPMENU as the caller member name, so it
        /// behaves exactly like the expression-bodied getters that pass args.
        /// </summary>
        public string ONLINEHELPMENU { get { return Resource(args: $"{this.ApplicationName}"); } }

        public string ABOUTWORKSTATIONMENU { get { return Resource(args: $"{this.ApplicationName}"); } }

        public string OnlinePrivacyMenu => Resource();

        public string DossierHelpMenu => Resource();
        #endregion


        #endregion

        #region Status Bar
        /// <summary>
        /// Nothing is passed in, so any placeholder in this entry comes back literally and must be
        /// filled by the caller.
        /// </summary>
        public string ITEMS_SELECTED_INFO => Resource();
        #endregion

        #region Account Action
        public string SIGNINMENU => Resource();
        public string SIGNOUTMENU => Resource();
        #endregion

        #region Cloud Menu
        public string START_CLOUD_MENU => Resource();
        public string STOP_CLOUD_MENU => Resource();
        public string RESTART_CLOUD_MENU => Resource();
        public string TERMINATE_CLOUD_MENU => Resource();
        public string CLOUD_ENVIRONMENT_MANAGEMENT_MENU => Resource();
        #endregion

        #region Format Menu
        public string DOSSIER_PROPERTIES_MENU => Resource();
        public string DOSSIER_FORMATTING_MENU => Resource();
        public string CreateNewPaletteMenu => Resource();
        public string CustomPalettesMenu => Resource();
        public string CustomThemesMenu => Resource();
        public string DOSSIER_DEFAULT_THEME_MENU => Resource();
        public string DossierLightThemeMenu => Resource();
        public string DOSSIER_DARK_THEME_MENU => Resource();
        #endregion

        #region Tools
        public string TOOLS_MENU => Resource();
        public string VizBuilderMenu => Resource();
        #endregion

        #region Browse
        public string VizBuilderTitle => Resource();
        public string SORTBY_CONTROL_NAME => Resource();
        public string ARRANGEBY_CONTROL_NAME => Resource();
        public string ADVANCED_ACL_MANAGEMENT_TITLE => Resource();
        #endregion

        #region Warning Messages
        public string DeleteObjectWarning => Resource();

        public string DELETE_OBJECTS_WARNING => Resource();

        /// <summary>
        /// The cloud-expiry texts are separate keys for separate cases; this class picks none of
        /// them, and because no arguments are passed, any value the text needs must be formatted in
        /// by the caller.
        /// </summary>
        public string CLOUD_ENVIRONMENT_EXPIRED_DAYS_LEFT => Resource();
        public string CLOUD_ENVIRONMENT_WILL_EXPIRE_TODAY => Resource();
        public string CLOUD_ENVIRONMENT_WILL_EXPIRE_ONEHOUR => Resource();
        public string CLOUD_ENVIRONMENT_EXPIRED_ONEHOUR => Resource();
        public string CLOUD_ENVIRONMENT_EXPIRED_TODAY => Resource();
        public string CLOUD_ENVIRONMENT_EXPIRED_ONEDAY_AGO => Resource();
        public string CLOUD_ENVIRONMENT_EXPIRED_AGO => Resource();
        #endregion

        #region Dialog Labels
        /// <summary>
        /// Default names come back exactly as stored; Resource adds no numbering, so making a new
        /// name distinct from existing ones is the caller's job.
        /// </summary>
        public string NEWDOSSIER_DEFAULT_NAME => Resource();

        public string NEWFOLDER_DEFAULT_NAME => Resource();

        public string UNTITLEDDOSSIER_NAME => Resource();

        public string EDITOR_WINDOW_NAME => Resource();

        public string NEWDATASET_DEFAULT_NAME => Resource();

        /// <summary>
        /// The save prompts below are distinct entries chosen by the caller; each read returns the
        /// current entry with any placeholders untouched.
        /// </summary>
        public string PROMPT_USER_SAVECHANGES_BEFORE_CLOSEDOSSIER => Resource();
        public string PromptUserChangesInPauseMode => Resource();
        public string PromptUserSaveDossierMessageTitle => Resource();
        public string PromptUserSaveAsBeforeCloseEVRELOR => Resource();
        public string ConfirmDiscardChangesBeforeCloseEVRELOR => Resource();
        public string PromptUserSaveChangesBeforeDownloadEVRELOR => Resource();
        public string PromptUserSaveChangesBeforeSendToLibrary => Resource();
        public string DownloadCompleted => Resource();

        public string GENERAL_SELECT_DATASET_DIALOG_WARNING => Resource();

        /// <summary>
        /// ERROR_CAPTION and WARNING_CAPTION have entries of their own, while INFO_CAPTION below
        /// reads none under its own name.
        /// </summary>
        public string ERROR_CAPTION => Resource();

        public string SelectFileDialogCaption => Resource();

        public string WARNING_CAPTION => Resource();

        /// <summary>
        /// Returns ApplicationName's text instead of reading a key named INFO_CAPTION, so an entry
        /// of that name in the markup or in a ResetResources set does not affect this property,
        /// though GetLocalizedDescription could still read it.
        /// </summary>
        public string INFO_CAPTION => ApplicationName;

        public string UNKNOWN => Resource();

        /// <summary>
        /// Formats with the application name like the menu texts above; because arguments are
        /// present, a missing entry here throws instead of yielding null.
        /// </summary>
        public string OPEN_EXTERNAL_URL_CONFIRMATION => Resource(args: $"{this.ApplicationName}");

        public string DoNotShowThisMessage => Resource();

        public string Unlimited => Resource();

        public string DefaultQuota => Resource();
        public string OPEN_EXTERNAL_INVALID_URL_FAILED => Resource(args: $"{this.ApplicationName}");

        public string OpenInBrowser => Resource();
        #endregion

        #region Connection
        /// <summary>
        /// This region reuses a region name from the menu section; the keys inside are still just
        /// the property names, so repeated region names cause no clash.
        /// </summary>
        public string INVALID_EMPTY_URL_ERROR => Resource();

        public string URL_CANNOT_CONNECTED => Resource();

        /// <summary>
        /// OK_BUTTON_CAPTION and OKText further down are different keys, as are
        /// CANCEL_BUTTON_CAPTION and CancelText; changing one entry leaves the other as it was.
        /// </summary>
        public string OK_BUTTON_CAPTION => Resource();

        public string CANCEL_BUTTON_CAPTION => Resource();

        public string MOVETO_BUTTON_CAPTION => Resource();

        public string COPYTO_BUTTON_CAPTION => Resource();

        public string SAVE_PUBLISH_BUTTON_CAPTION => Resource();
        public string INSERT_DOSSIER_BUTTON_CAPTION => Resource();

        public string LocalFilesProjectName => Resource();

        public string LOCAL_FILE_ENVIRONMENT_NAME => Resource();
        /// <summary>
        /// "Download file failed";
        /// </summary>
        public string FAILED_DOWNLOAD_FILE => Resource();

        public string CONNECTION_ERROR_TITLE => Resource();

        public string CONNECTION_INVALID => Resource();

        public string CONNECTION_CLEAN_CACHE_CONFIRMATION => Resource();

        public string CONNECTION_INVALID_CREDENTIALS => Resource();
        public string CONNECTION_INVALID_ISERVER => Resource();
        public string CONNECTION_INVALID_REST_SERVER => Resource();
        public string CONNECTION_NOT_SUPPORTED_REST_SERVER => Resource();
        public string ConnectionInvalidAlreadyFound => Resource();
        public string ConnectingEnvironmentNotFound => Resource();
        #region Library Server
        /// <summary>
        /// The library-server texts, LibraryServerOutdatedWithVersion included, receive no
        /// arguments here, so any value an entry expects must be formatted in by the caller.
        /// </summary>
        public string CantConnectToLibrary => Resource();
        public string LibraryServerOutdated => Resource();
        public string LibraryServerOutdatedWithVersion => Resource();
        public string LibraryServerOutdatedDetail => Resource();
        #endregion
        public string CONNECTION_INVALID_ENVIRONMENTNAME_ALREADY_FOUND => Resource();

        /// <summary>
        /// Like INFO_CAPTION, returns ApplicationName's text and reads no key of its own.
        /// </summary>
        public string CONNECTION_WELCOME_TITLE => ApplicationName;

        public string CONNECTION_NEW_ENV_TITLE => Resource();

        public string CONNECTION_EDIT_ENV_TITLE => Resource();

        public string CANNOT_CONNECT_GETTING_STARTED_PAGE => Resource();

        public string USER_NAME_INVALID_MESSAGE => Resource();

        public string CHANGED_PASSWORDS_DO_NOT_MATCH => Resource();

        public string LOAD_MSTRC_FILE_FAILED => Resource();

        public string INVALID_ENVIRONMENT_SERVER_URL_ERROR => Resource();

        public string GET_LINK_FOR => Resource();

        public string LOGIN_SECURITY_CLOUD_FAILED => Resource();

        public string RESET_SECURITY_CLOUD_PASSWORD_FAILED => Resource();

        public string RESET_PASSWORD_FAILED_INVALID_EMAIL => Resource();

        public string RESET_SECURITY_CLOUD_PASSWORD_SUCCESS => Resource();

        public string LOAD_SECURITY_CLOUD_FAILED => Resource();

        public string START_SECURITY_CLOUD_FAILED => Resource();

        public string STOP_SECURITY_CLOUD_FAILED => Resource();

        public string RESTART_SECURITY_CLOUD_FAILED => Resource();

        public string TERMINATE_SECURITY_CLOUD_FAILED => Resource();

        public string TerminateCloudConfirmation => Resource();

        public string FORGOT_PASSWORD_INVALID_EMAIL_MESSAGE => Resource();
        #endregion

        #region Dossier Information
        public string CANNOT_GETBINARY_WHILE_DISCONNECTED => Resource();

        public string CANNOT_GETBINARY_WHILE_CONFLICT => Resource();

        public string CANNOT_GETBINARY_WHILE_PROCESSING => Resource();

        public string CANNOT_GETBINARY_FOR_INSERT => Resource();

        public string CONFIRM_REPLACE_OBJECT => Resource();
        public string EXISTING_OBJECT_FOUND => Resource();

        /// <summary>
        /// FAILED_INSERT_OBJECT and the multiple-object variants below are separate entries;
        /// choosing between the single, multiple and different-environment cases happens where they
        /// are used.
        /// </summary>
        public string FAILED_INSERT_OBJECT => Resource();
        /// <summary>
        /// use when insert multiple object failed
        /// </summary>
        public string FAILED_INSERT_MULTIPLE_OBJECTS => Resource();
        /// <summary>
        /// use when insert multiple object failed with different environment
        /// </summary>
        public string FAILED_INSERT_MULTIPLE_OBJECTS_DIFF_ENV => Resource();
        public string FAILED_INSERT_NEEDS_SAVE => Resource();
        public string FAILED_INSERT_OBJECT_GENERIC => Resource();
        public string FAILED_INSERT_INVALID_OBJECT_DETAIL => Resource();

        public string LOAD_DESKTOP_DLL_FAILED => Resource();

        public string FAILED_SAVE_OBJECT => Resource();

        public string SAVE_ARGUMENTS_MISSING => Resource();

        public string CANNOT_PUBLISH_SELECTED_DOSSIER => Resource();

        public string INVALID_LOCALFILE_TO_PUBLISH => Resource();

        public string DO_MANIPULATION_FAILED => Resource();

        public string ERROR_OPENING_EDITOR_OBJECT => Resource();

        public string ERROR_OPENING_VIZ_BUILDER => Resource();
        public string NO_AVAILABLE_ENVIRONMENT => Resource();

        public string FOLDER_CREATION_NOT_SUPPORTED => Resource();

        public string FOLDER_CREATION_FAILED => Resource();

        public string PASTE_OBJECT_FAILED => Resource();

        public string RENAME_OBJECT_FAILED => Resource();

        public string MOVE_OBJECT_FAILED => Resource();

        public string DELETE_OBJECT_FAILED => Resource();
        public string LOAD_OBJECTS_FAILED => Resource();
        public string LOAD_OBJECT_TELEMETRY_FAILED => Resource();
        public string LOAD_LICENSE_TELEMETRY_FAILED => Resource();

        public string LoadDataFailed => Resource();
        public string PlatformAnalyticsProjectNotFound => Resource();

        public string CONFIRMATION_BEFORE_OVERWRITE_WARNING => Resource();

        public string KEEP_SERVER_VERSION => Resource();
        public string KEEP_BOTH_VERSION => Resource();

        public string CHANGE_CERTIFICATION_FAILED => Resource();

        public string INSUFFICIENT_CERTIFICATION_PRIVILEGE => Resource();

        public string ERROR_GENERIC => Resource();

        public string ERROR_COULD_NOT_UPDATE_VIEW => Resource();

        public string CANNOT_CONNECT_WHILE_PROVISIONING => Resource();
        public string TRY_OPEN_RSD_FAILED => Resource();

        public string TRY_OPEN_DOSSIER_FAILED => Resource();

        public string CHANGE_COVERPAGE_FAILED => Resource();

        public string TRY_COPY_LINK_FAILED => Resource();

        public string FAILED_GET_FULL_OBJECT => Resource();

        public string INVALID_USER_OR_GROUP => Resource();
        public string OpenObjectEditorFailed => Resource();

        public string LoadAppAccessInfoFailed => Resource();

        public string GetCacheGoverningFailed => Resource();
        public string GetDataQuotaFailed => Resource();
        public string ServerSettingNotExist => Resource();

        public string ProjectSettingNotExist => Resource();
        public string InvalidIntegerText => Resource();
        public string CacheFormatParseFailed => Resource();
        /// <summary>
        /// Despite the Format suffix, nothing is passed to Resource, so the returned text keeps any
        /// placeholders for the caller to fill with string.Format.
        /// </summary>
        public string MaxMemoryExceedTextFormat => Resource();
        public string UpdateCacheGoverningFailed => Resource();
        public string UpdateDataEngineVersionFailed => Resource();
        public string UpdateQuotaSettingFailed => Resource();
        public string InvalidQuotaSizeText => Resource();

        public string FAILED_TO_ADD_TRUSTEE => Resource();

        public string CANNOT_CREATE_DATASET_INFO => Resource();
        public string CANNOT_CREATE_DATASET_INFO_DETAIL => Resource();
        public string CANNOT_CREATE_DATAPREP_INFO => Resource();
        public string CANNOT_CREATE_DATAPREP_INFO_DETAIL => Resource();

        public string CANNOT_CREATE_APPLICATION_INFO => Resource();

        public string CANNOT_CREATE_APPLICATION_INFO_DETAIL => Resource();
        public string APPLICATION_NAME_EMPTY => Resource();
        public string APPLICATION_NAME_EXISTS => Resource();

        public string FAILED_PROPERTIES_UPDATE =>Resource();

        public string CREATE_APPLICATION_FAILED => Resource();

        public string FIND_APPLICATION_FAILED => Resource();

        public string CannotCreateHyperCardInfo => Resource();
        public string CannotCreateHyperCardInfoDetail => Resource();
        public string CannotEditHyperCardInfo => Resource();
        public string CannotEditHyperCardInfoDetail => Resource();

        public string FAILED_UPDATE_ACL_WITHOUT_CHANGE => Resource();

        public string COPY_TO_CLIPBOARD_FAILURE => Resource();

        public string INVALID_TAB_CONTROL_INDEX => Resource();

        public string INVALID_SOURCE_OBJECT => Resource();
        /// <summary>
        /// args = message arguments
        /// </summary>
        public string ArgumentsMissingAdditional => Resource();

        public string PUBLISH_ARGUMENTS_MISSING => Resource();

        public string PUBLISH_OBJECTS_ENVIRONMENT_DIFFERENT => Resource();

        public string PUBLISH_OBJECTS_EXCEED_MAX => Resource();

        public string PUBLISH_OBJECTS_NO_DOSSIERS => Resource();

        public string PUBLISH_FAILED => Resource();

        public string UNPUBLISH_SUCCEED => Resource();
        /// <summary>
        /// Returned unformatted like every other property here whose name ends in Format; a caller
        /// showing it without formatting displays the raw placeholders.
        /// </summary>
        public string UnpublishObjectFailedFormat => Resource();

        public string GET_PUBLISHINFO_FAILED => Resource();

        public string CANNOT_SEND_PUBLISH_EMAIL => Resource();

        public string TRY_SET_CLIPBOARD_FAILED => Resource();

        public string SEND_TO_LIBRARIES_FAILED => Resource();
        public string GENERAL_MERGE_DATASET_WARNING => Resource();

        public string NO_DATASET_SELECTED_WARNING => Resource();

        public string ONE_DATASET_SELECTED_WARNING => Resource();

        public string USER_CANCEL_WARNING => Resource();
        public string UNSUPPORTED_OBJECT_SELECTED_WARNING => Resource();

        public string INVALID_ID_PROVIDED => Resource();

        public string INVALID_VALUE_PROVIDED => Resource();

        public string INVALID_ACTION_PROVIDED => Resource();

        public string INVALID_LIST_PROVIDED => Resource();
        #endregion

        #region Tooltip
        /// <summary>
        /// Tooltip keys follow the same name-as-key rule; ByNameSortByTooltip and
        /// ByNameArrangeByTooltip further down are separate entries.
        /// </summary>
        public string ByNameSortByTooltip => Resource();
        #endregion

        #region Textbox text
        public string MyLibrary_NOCONNECTIONBODY => Resource();

        public string AuthenticationModeStandardTooltip => Resource();

        public string BackwardNavTooltip => Resource();

        public string EnvironmentNameFieldText => Resource();

        public string ProjectSelectionPrompt => Resource();
        public string AuthenticationModeLDAPTooltip => Resource();

        public string ByServerSortByTooltip => Resource();

        public string MyLibrary_BODY => Resource();

        public string Datasets_TITLE => Resource();

        public string SearchAnimationText => Resource();

        public string PasteImageURLName => Resource();
        #endregion

        #region Workstation.xaml
        /// <summary>
        /// The region title names a window, but the lookup is the same search of this dictionary by
        /// property name as everywhere else.
        /// </summary>
        public string AuthModeText => Resource();

        public string PublishFailed_Caption => Resource();
        #endregion

        #region Textbox text
        public string ByApplicationArrangeByTooltip => Resource();

        public string ManuallyEnterInformationTooltip => Resource();

        public string ContinueTooltip => Resource();
        
        public string AuthModes_Desc_Basic => Resource();
        
        public string DefaultAccessTooltip => Resource();
        
        public string RemoveText => Resource();
        
        public string GenerateConnectionFileConstant => Resource();

        public string ByKindSortByTooltip => Resource();

        public string ForgotPasswordText => Resource();
        
        public string DeleteText => Resource();
        
        public string SelectAFileText => Resource();
        
        public string SelectSampleImageName => Resource();
        
        public string ConnectText => Resource();
        
        public string RememberMeCheckBoxText => Resource();
        
        public string MyLibrary_TITLE => Resource();
        
        public string FolderModeTooltip => Resource();
        
        public string Reports_TITLE => Resource();
        
        public string SendToUsersLibraryText => Resource();
        
        public string MultipleObjectsTitleText => Resource();
        
        public string AuthModes_Desc_Kerberos => Resource();
        
        public string SaveLocalText => Resource();
        
        public string ByDateModifiedSortByTooltip => Resource();
        
        public string ByDateLastOpenedSortByTooltip => Resource();
        
        public string Permission_Modify => Resource();
        
        public string NoneSortByTooltip => Resource();
        
        public string CreatedText => Resource();
        
        public string SignInDialogTopText => Resource();

        public string Permission_FullControl => Resource();

        public string SaveText => Resource();
        
        public string UnsupportedObjectTooltip => Resource();

        public string SmartModeTooltip => Resource();

        public string CancelTooltip => Resource();
        
        public string DenyAccessTooltip => Resource();
        
        public string ProjectSelectionTitle => Resource();
        
        public string PasswordChangeText => Resource();
        
        public string AsListTooltip => Resource();
        
        public string ConnectAsText => Resource();

        public string ByConnectionStatusSortByTooltip => Resource();

        public string OwnerText => Resource();
        
        public string LocationText => Resource();
        
        public string SearchBoxTooltip => Resource();
        
        public string NoAccountText => Resource();

        public string CustomAccessTooltip => Resource();
        
        public string AuthModes_Desc_USHER => Resource();

        public string ModifiedText => Resource();
        
        public string DataEngineVersionText => Resource();
        
        public string FailedToLoadDataEngineVersionText => Resource();
        
        public string NoPrivilegeForAction => Resource();

        public string DataEngineVersionTooltipText => Resource();
        
        public string CurrentVersionText => Resource();
        
        public string SendRestPasswordEmailText => Resource();
        
        public string AsIconsTooltip => Resource();

        public string RecentConnectionsText => Resource();
        
        public string UsernameFieldText => Resource();
        
        public string EnvironmentURLFieldText => Resource();
        
        public string Datasets_BODY => Resource();
        
        public string DefaultSearchBoxText => Resource();

        /// <summary>
        /// CertifiedWithFormatText is also returned without arguments, so any values it expects are
        /// supplied by the caller.
        /// </summary>
        public string CertifiedWithFormatText => Resource();
        
        public string ModifyAccessTooltip => Resource();
        
        public string AuthModes_Desc_Standard => Resource();
        
        public string Permission_Default => Resource();
        
        public string ByDateCreatedArrangeByTooltip => Resource();
        
        public string RetypePasswordFieldText => Resource();
        
        public string MaximizeTooltip => Resource();
        
        public string AuthModes_Desc_SAML => Resource();
        
        public string Permission_Deny => Resource();
        
        public string VersionText => Resource();
        
        public string NewPasswordFieldText => Resource();
        
        public string FullControlAccessTooltip => Resource();
        
        public string CascadePermissionText => Resource();
        
        public string ViewAccessTooltip => Resource();
        
        public string CreateNewDossierTooltip => Resource();

        public string ServerNameText => Resource();
        
        public string PasswordChangeTitle => Resource();
        
        public string OKText => Resource();
        
        public string ByKindArrangeByTooltip => Resource();
        
        public string ConnectedText => Resource();
        
        public string Dossiers_TITLE => Resource();

        public string ByDateLastOpenedArrangeByTooltip => Resource();

        public string RemoveFileTooltip => Resource();
        
        public string Permission_Custom => Resource();
        
        public string ACLSearchUserText => Resource();
        
        public string PropertiesText => Resource();
        
        public string SecurityText => Resource();
        
        public string UsageText => Resource();
        
        public string CertificationStampTooltip => Resource();
        
        public string Publishing_Caption => Resource();
        
        public string ByOwnerSortByTooltip => Resource();
        
        public string CompanyWebsiteInfo => Resource();
        
        public string NotesText => Resource();
        
        public string CreateAccountText => Resource();
        
        public string ByNameArrangeByTooltip => Resource();
        
        public string AdvancedText => Resource();
        
        public string ByEnvironmentArrangeByTooltip => Resource();
        
        public string CreateNewDatasetTooltip => Resource();
        
        public string IDText => Resource();

        public string FullControlText => Resource();
        
        public string MyLibrary_NOCONNECTIONTITLE => Resource();
        
        public string ForgotPasswordDialogTopText => Resource();
        
        public string CancelText => Resource();

        public string ByDateModifiedArrangeByTooltip => Resource();
        
        /// <summary>
        /// The key is ByOwnderArrangeByTooltip in this exact spelling, distinct from
        /// ByOwnerSortByTooltip; the markup entry must match it letter for letter.
        /// </summary>
        public string ByOwnderArrangeByTooltip => Resource();

        public string DescriptionText => Resource();
        
        public string CoverPageLinkText => Resource();
        
        public string PasswordFieldText => Resource();
        
        public string ContinueText => Resource();
        
        public string DoneText => Resource();
        
        public string DownloadCertificateText => Resource();
        
        public string SendToLibrariesSearchBoxText => Resource();

        public string CloseTooltip => Resource();
        
        public string CloseText => Resource();
        
        public string PublishSuccess_Caption => Resource();

        public string AuthModes_Desc_Warehouse => Resource();

        public string NoUsersFoundText => Resource();
        
        public string NoUserGroupsFoundText => Resource();

        public string DescendSortByTooltip => Resource();

        public string KindText => Resource();

        public string EnterValidEnvironmentURLText => Resource();

        public string ServerURLText => Resource();
        
        public string ForwardNavTooltip => Resource();
        
        public string LongDescriptionText => Resource();
        
        public string ByServerStatusSortByTooltip => Resource();
        
        public string MyLibrary_MULTTITLE => Resource();
        
        public string DossierTrademarkTitle => Resource();
        
        public string ByCreatedSortByTooltip => Resource();
        
        public string CertifyCheckboxText => Resource();
        
        public string AscendSortByTooltip => Resource();
        
        public string MobileConfigurationURLText => Resource();
        
        public string Permission_View => Resource();
        
        public string Documents_TITLE => Resource();
        
        public string MinimizeTooltip => Resource();
        
        public string SelectAFileTooltip => Resource();
        
        public string AuthModes_Desc_Trusted => Resource();
        
        public string MyLibrary_GREETING => Resource();
        
        public string AuthModes_Desc_LDAP => Resource();

        public string DragAndDropConnectionFileText => Resource();
        
        public string ByProjectSortByTooltip => Resource();
        
        public string LoginAuthenticationTitleText => Resource();
        
        public string PortText => Resource();
        
        public string ConnectTooltip => Resource();
        
        public string AddText => Resource();
        
        public string Dossiers_BODY => Resource();
        
        /// <summary>
        /// Returns the NEWDOSSIERMENU text, so both properties always give the same wording and no
        /// entry named Dossiers_NEW is consulted.
        /// </summary>
        public string Dossiers_NEW => NEWDOSSIERMENU;
        
        public string NoneArrangeByTooltip => Resource();
        
        public string CommunityText => Resource();

        public string GET_USERS_GROUPS_FAILED => Resource();
        public string GET_SECURITY_ROLES_FAILED => Resource();
        public string ALL_APPLICATIONS => Resource();
        public string InheritedFromSecurityRole => Resource();
        public string GET_GROUP_MEMBERS_FAILED => Resource();
        public string APPLICATIONS_ACCESS => Resource();

        #endregion

        #region Users and Groups

        #region Menu Item

        public string NEWUSERMENU => Resource();

        public string NEWUSERGROUPMENU => Resource();

        public string EditUserOrGroupMenu => Resource();
        public string USER_ACTIVITY_MENU => Resource();
        #endregion
        /// <summary>
        /// LOGIN_ID_UNAVAILABLE and USER_GROUP_NAME_UNAVAILABLE further down are separate entries,
        /// each looked up under its own name.
        /// </summary>
        public string LOGIN_ID_UNAVAILABLE => Resource();

        public string CREATE_NEW_USER_TEXT => Resource();

        public string CANNOT_CREATE_NEW_USER => Resource();

        public string CANNOT_CREATE_NEW_USER_DETAIL => Resource();

        public string CANNOT_DELETE_USER => Resource();
        public string CANNOT_DELETE_USER_DETAIL => Resource();
        public string CANNOT_SAVE_USER => Resource();

        public string CANNOT_SAVE_USER_DETAIL => Resource();

        public string INVALID_ENUM_PROVIDED => Resource();
        public string CannotUpdateUserEmailAddress => Resource();
        public string CannotCreateUserEmailAddress => Resource();

        public string CannotLoadUserEmailAddress => Resource();

        public string CreateUserText => Resource();
        public string CreateGroupText => Resource();
        public string ConfirmPasswordFieldText => Resource();
        public string UserMustChangePasswordFieldText => Resource();
        public string ActiveUserFieldText => Resource();
        public string InvitationEmailNewPasswordFieldText => Resource();
        public string AddUserGroupsSearchBoxText => Resource();

        public string ApplicationText => Resource();
        public string RolesFieldText => Resource();
        public string EnvironmentFieldText => Resource();
        public string FullNameFieldText => Resource();
        public string EmailAddressFieldText => Resource();
        public string LoginIDFieldText => Resource();
        public string RemoveAccessText => Resource();

        public string UsersSearchText => Resource();
        public string UserGroupsSearchText => Resource();

        public string CreateNewUserorGroupTooltip => Resource();

        public string EveryoneGroupToolTip => Resource();
        public string DeleteUserText => Resource();

        public string DeleteGroupText => Resource();

        public string CREATE_NEW_USER_GROUP_TEXT => Resource();

        public string CANNOT_DELETE_USER_GROUP => Resource();

        public string CANNOT_DELETE_USER_GROUP_DETAIL => Resource();

        public string CANNOT_CREATE_NEW_USER_GROUP => Resource();

        public string CANNOT_CREATE_NEW_USER_GROUP_DETAIL => Resource();

        public string CANNOT_SAVE_USER_GROUP => Resource();

        public string CANNOT_SAVE_USER_GROUP_DETAIL => Resource();
        public string UserGroupNameFieldText => Resource();
        public string LOGINID_NOT_EMPTY => Resource();

        public string FullNameNotEmpty => Resource();
        public string UserGroupNotEmpty => Resource();

        public string EMAIL_NOT_EMPTY => Resource();

        public string EMAIL_NOT_VALID => Resource();

        public string PASSWORDS_DO_NOT_MATCH => Resource();

        public string InvalidEmptyPassword => Resource();
        public string CANNOT_CREATE_USER_USERGROUP => Resource();

        public string CANNOT_CREATE_USER_USERGROUP_INFO_DETAIL => Resource();

        public string SelectEnvironmentDisplayRolesText => Resource();

        public string MembersTabHeaderText => Resource();

        public string MembersText => Resource();

        public string AddMembersSearchBoxText => Resource();

        public string USER_GROUP_NAME_UNAVAILABLE => Resource();
        #endregion

        #region AboutWindow
        /// <summary>
        /// The About-window format texts come back unformatted; the values their placeholders stand
        /// for must be put in by the caller with string.Format.
        /// </summary>
        public string AboutWindowTitleFormat => Resource();

        public string VersionFormat => Resource();

        public string FrameworkBuildVersionFormat => Resource();

        public string DownloadCompletedFormat => Resource();
        #endregion

        #region UserManagement
        /// <summary>
        /// NO_ACCESS_TEXT and NoAccessText near the end are different keys, so each needs its own
        /// entry and they may hold different text.
        /// </summary>
        public string NO_ACCESS_TEXT => Resource();

        public string CANNOT_GET_USER_INFO_MESSAGE => Resource();
        public string CANNOT_GET_PROJECTS_ROLES_MESSAGE => Resource();

        public string CANNOT_GET_USER_GROUP_INFO_MESSAGE => Resource();

        public string SelectEnvironmentText => Resource();
        public string EMAIL_NEW_USER_CREATED_SUBJECT => Resource();

        public string EMAIL_GREETING => Resource();

        public string EMAIL_INVITE => Resource();

        public string EMAIL_WEB_TEXT => Resource();

        public string EMAIL_MOBILE_TEXT => Resource();

        public string EMAIL_CREDENTIALS => Resource();

        public string EMAIL_PASSWORD => Resource();

        public string EMAIL_USERNAME => Resource();
        public string CANNOT_SEND_NEW_USER_EMAIL => Resource();
        #endregion
        #region View In App
        public string VIEW_IN_APP_DISCLAIMER => Resource();
        #endregion

        #region Certification
        public string SelectAnotherFileTooltip => Resource();
        public string PreviewCertificateWindowTitle => Resource();

        public string ServiceDownCertificateTooltip => Resource();

        public string PreviewCertificateIssuedToFieldName => Resource();

        public string PreviewCertificateIssuedByFieldName => Resource();

        public string PreviewCertificateExpiresOnFieldName => Resource();

        public string PreviewCertificateServiceNameFieldName => Resource();
        public string PreviewCertificateServiceIDDTOFieldName => Resource();

        public string PreviewCertificateCertificateTypeFieldName => Resource();

        public string PreviewCertificateCertificateIDFieldName => Resource();
        public string PreviewCertificateSignatureFieldName => Resource();

        public string PreviewCertificateIPAddressFieldName => Resource();

        public string PreviewCertificatePortFieldName => Resource();

        public string PreviewCertificateIssuedOnFieldName => Resource();
        public string DownloadCertificateFailed => Resource();

        #endregion
        /// <summary>
        /// Declared between regions, which makes no difference: the key is the property name
        /// wherever it is declared.
        /// </summary>
        public string RECOMMENDATION_LOAD_OBJECTS_FAILED => Resource();

        #region Send Email
        /// <summary>
        /// Single-object and MULTIOBJ variants are separate entries; the caller picks one, and
        /// because no arguments are passed, any values the text needs are formatted in by the
        /// caller.
        /// </summary>
        public string EMAIL_PUBLISHER_SUBJECT => Resource();

        public string EMAIL_PUBLISHER_SUBJECT_MULTIOBJ => Resource();

        public string EMAIL_RECEIVER_SUBJECT => Resource();

        public string EMAIL_RECEIVER_SUBJECT_MULTIOBJ => Resource();
        public string EMAIL_PUBLISHER_BODY => Resource();

        public string EMAIL_PUBLISHER_BODY_MULTIOBJ => Resource();

        public string EMAIL_RECEIVER_BODY => Resource();

        public string EMAIL_RECEIVER_BODY_MULTIOBJ => Resource();

        public string OBJECT_TYPE_REQUIRED => Resource();

        public string OBJECT_ID_REQUIRED => Resource();
        
        public string ViewRelatedContentMenu => Resource();

        public string VIEW_IN_BROWSER_MENU => Resource();

        public string SaveAsLocalText => Resource();

        public string InsertFromLocalText => Resource();

        public string UserManagement_TITLE => Resource();

        public string UserManagement_BODY => Resource();

        public string Folder_TITLE => Resource();
        public string Folder_DISCONNECTEDSELECTIONTITLE => Resource();

        public string Folder_NOENVIRONMENTSTITLE => Resource();

        public string Folder_BODY => Resource();

        public string Folder_DISCONNECTEDSELECTIONBODY => Resource();

        public string Folder_NOENVIRONMENTSBODY => Resource();
        #endregion

        /// <summary>
        /// Returned as stored, without formatting, like every getter here that passes no arguments.
        /// </summary>
        public string InnerExceptionInfo => Resource();
        #region Platform Analytics
        public string CannotFindPA => Resource();

        public string CannotFindPADetail => Resource();
        public string UpdatePAConfigFailed => Resource();
        public string OtherEnvironment => Resource();
        public string LoadPlatformAnalyticsPageFailed => Resource();
        #endregion
        #region Dossier Development Suite
        public string DeveloperModeTitle => Resource();
        #endregion
        #region Diagnostics
        public string SaveToServerInfo => Resource();

        public string SendDiagnosticsFailed => Resource();

        public string GetDiagnosticsDataFailed => Resource();
        #endregion

        #region Remove Shortcut
        public string RemoveShortcutFromLibraryFailed => Resource();

        public string RemoveShortcutFromLibraryArgumentsMissing => Resource();

        public string RemoveShortcutFromLibraryAdditionalMessage => Resource();

        public string RemoveShortcutFromLibraryMessage => Resource();
        #endregion

        public string SelectText => Resource();
        public string SelectDatasetForHyperCardText => Resource();

        public string RemoveShortcutConfirmMessage => Resource();

        #region Row Level Filter
        /// <summary>
        /// title of Add error message box
        /// </summary>
        public string Add_Filter_Caption => Resource();

        /// <summary>
        /// title of Edit error message box
        /// </summary>
        public string Edit_Filter_Caption => Resource();

        /// <summary>
        /// title of Delete error message box
        /// </summary> 
        public string Delete_Filter_Caption => Resource();

        /// <summary>
        /// Fetch info failed error message
        /// </summary>
        public string Fetch_Row_Filter_Failed => Resource();

        /// <summary>
        /// Update info failed error message
        /// </summary>
        public string Update_Row_Filter_Failed => Resource();

        public string LoadRowLevelFilterPageFailed => Resource();

        public string LoadMessageBundleFailed => Resource();

        public string GetTopologyMachinesFailed => Resource();

        public string GetTopologyServicesFailed => Resource();

        public string GetTopologyInfoFailed => Resource();

        public string PromptForConsulLogin => Resource();

        public string ConfirmStartConsulServiceTitle => Resource();

        public string ConfirmStartConsulServiceDetail => Resource();

        public string ConfirmStartButtonText => Resource();

        public string ConfirmStopConsulServiceTitle => Resource();

        public string ConfirmStopConsulServiceDetail => Resource();

        public string ConfirmStopButtonText => Resource();

        public string ConsulSSHLoginDialogTitle => Resource();

        public string ConsulSSHLoginDialogMessage => Resource();

        public string ConsulSSHLoginDialogDetailMessage => Resource();

        public string ConsulSSHLoginOKButtonText => Resource();

        public string StartConsulServiceFailed => Resource();

        public string StopConsulServiceFailed => Resource();

        public string EnvironmentLoggedOutText => Resource();

        public string SwitchToMaintenanceModePromptDetail => Resource();

        public string StopCommandInfoMessage => Resource();

        public string StartCommandInfoMessage => Resource();

        /// <summary>
        /// Another entry whose name ends in Format that is returned without arguments, so its
        /// placeholders reach the caller unfilled.
        /// </summary>
        public string UnPublishFromUserConfirmationFormat => Resource();
        #endregion
        public string ServiceCantBeControlledNoSSH => Resource();
        /// <summary>
        /// The certificate-expiry texts are one key per case; deciding which case applies is not
        /// done in this class, which only returns the text for the name that is read.
        /// </summary>
        public string CertificateWillExpireInFewYears => Resource();

        public string CertificateWillExpireInLessThan2Years => Resource();
        public string CertificateWillExpireInLessThan1Year => Resource();
        public string CertificateWillExpireInLessThan1Month => Resource();
        public string CertificateWillExpireInLessThan2Days => Resource();
        public string CertificateWillExpireIn24Hours => Resource();
        public string CertificateWillExpireInLess60Minutes => Resource();
        public string CertificateWillExpireInLess60Seconds => Resource();
        public string CertificateWillExpireToday => Resource();
        public string CertificateExpired => Resource();

        public string EmptyCertificateText => Resource();

        public string GetCertificatesFailed => Resource();
        public string GetPreviewCertificateFailed => Resource();

        #region VLDB Editor
        /// <summary>
        /// Advanced setting
        /// </summary>
        public string VLDBSettingText => Resource();
        /// <summary>
        /// VLDB
        /// </summary>
        public string VLDBText => Resource();
        /// <summary>
        /// Failed to initialize VLDB dialog.
        /// </summary>
        public string VLDBInitializeFailed => Resource();
        /// <summary>
        /// Unable to export the defined VLDB settings.
        /// </summary>
        public string VLDBExportFailed => Resource();
        /// <summary>
        /// Report VLDB Editor
        /// </summary>
        public string VLDBEditMode => Resource();
        #endregion
        public string ConnectionAuthenticationModeNotSupported => Resource();


        /// <summary>
        /// Like the other failure texts, returned without formatting; any details must be added by
        /// the caller.
        /// </summary>
        public string PLUGIN_COMMAND_EXECUTE_ERROR => Resource();
        public string NoAccessText => Resource();
        public string NotAvailableText => Resource();
        public string SaveMenu => Resource();
        public string SaveAsMenu => Resource();
        public string ErrorGeneratingManifestFile => Resource();
        public string DeveloperMenu => Resource();
        public string AvailablePluginsMenu => Resource();
        public string AvailableLanguagesMenu => Resource();
        /// <summary>
        /// GeneratingTinyURL and ErrorGeneratingTinyURL are plain text lookups under separate keys.
        /// </summary>
        public string GeneratingTinyURL => Resource();
        public string ErrorGeneratingTinyURL => Resource();
        public string JsonParseError => Resource();
        public string OfficeManifestExporterTitle => Resource();

        public string TopologyStopIServerPromptText => Resource();

        public string EnvApplicationDocumentSelectionText => Resource();

        public string DocumentNoPrivilegeText => Resource();
        public string CreateNewSecurityRoleTitle => Resource();
        public string OpenSecurityRoleEditorFailed => Resource();

        public string UpdateSecurityRoleFailed => Resource();
        public string CreateSecurityRoleFailed => Resource();

        public string EmptySecurityRoleNameWarning => Resource();
        /// <summary>
        /// A new text needs both a property that calls Resource and a markup entry under exactly
        /// the same name; without the entry its lookup finds nothing.
        /// </summary>
        public string DuplicateSecurityRoleNameWarning => Resource();
    }
}
