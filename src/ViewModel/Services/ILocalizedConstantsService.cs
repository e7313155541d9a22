/*
 * Declares the contract a view-model service offers for localized text. Most members are read-only
 * string properties, each giving one menu caption, label, tooltip, prompt or error message. A few
 * methods sit in front of them: they replace or extend the resource set and look up text by enum
 * value or string key. ResetResources takes an ILocalizedResources, and LocalizedConstantResources
 * and LoadPluginStringResources both return that type. Because the types match, a resource set
 * read or loaded through one member can be passed to another, though nothing in the contract makes
 * that happen. The interface holds no state itself, so the order of calls and what any string
 * contains are up to the implementation.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Workstation.i18N;
using Workstation.Model;
using Workstation.ViewModel.Managers;
using Newtonsoft.Json;
using Workstation.Model.Enums;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Every property here is get-only, so callers can read text through this interface but never
    /// assign it. An implementing class must supply every member, so adding, removing or renaming a
    /// member here breaks every implementer and every caller that uses the old name.
    /// </summary>
    public interface ILocalizedConstantsService
    {
        /// <summary>
        /// Returns void and takes the resource set as its only input, so any effect can only show
        /// through later reads, such as LocalizedConstantResources or the string properties. The
        /// contract does not fix whether null is accepted or what happens to text a caller read
        /// earlier.
        /// </summary>
        void ResetResources(ILocalizedResources localizedResources);
        /// <summary>
        /// Returns the same type that ResetResources accepts. With no setter, the only path this
        /// interface offers for replacing the set is that method.
        /// </summary>
        ILocalizedResources LocalizedConstantResources { get; }

        /// <summary>
        /// The parameter is the base System.Enum type, so a value of any enum type is accepted,
        /// including those from Workstation.Model.Enums, which this file imports. The result for a
        /// value with no localized description is not set by this signature.
        /// </summary>
        string GetLocalizedEnumDescription(Enum enumValue);

        /// <summary>
        /// Takes no arguments, so the string it returns can depend only on the implementation's own
        /// state and not on anything the caller supplies.
        /// </summary>
        string GetMessageBundle();

        /// <summary>
        /// Returns a resource set instead of applying it, which leaves the caller to decide what to
        /// do with plugin strings. The result is of the type ResetResources accepts, so it can be
        /// handed on there.
        /// </summary>
        ILocalizedResources LoadPluginStringResources(IPluginManager pluginManager);

        /// <summary>
        /// A string-keyed lookup, unlike the named properties below. A misspelled key compiles
        /// without complaint and only shows up at run time. The signature leaves the result for an
        /// unknown, empty or null key to the implementation.
        /// </summary>
        string GetLocalizedDescription(string key);
        /// <summary>
        /// Exposes a second service through this one, so a consumer holding only this interface can
        /// still reach globalization features.
        /// </summary>
        IGlobalizationService GlobalizationService { get; }

        /// <summary>
        /// From here to the end, every member is a get-only string property. Names mix UPPER_SNAKE
        /// and PascalCase with no difference in behaviour. C# member names are case-sensitive, so
        /// callers must spell each exactly as declared.
        /// </summary>
        string ApplicationName { get; }

        string MANAGE { get; }
        string DOCUMENTS { get; }

        string MY_LIBRARY { get; }
        string RESOURCES { get; }

        string OTHER { get; }
        string REST_ENVIRONMENT_GROUP_NAME { get; }

        string CLOUD_ENVIRONMENT_GROUP_NAME { get; }

        string CONNECT_TO_NEW_ENVIRONMENT { get; }

        string CREATE_NEW_CLOUD_ENVIRONMENT { get; }

        string MY_PERSONAL_OBJECTS_FOLDER { get; }
        string HIDE { get; }
        string SHOW { get; }
        //********* Menu Strings - Top -> Bottom ***********//
        #region Menu
        string FILEMENU { get; }

        string EDITENVIRONMENTMENU { get; }

        /// <summary>
        /// The menu caption and its failure message sit side by side. Being adjacent in an
        /// interface links them only by position: the caller still has to read each one separately.
        /// </summary>
        string UpdateProjectSelectionMenu { get; }

        string UpdateProjectSelectionFailed { get; }

        string REMOVEENVIRONMENTMENU { get; }

        string ADDENVIRONMENTMENU { get; }

        /// <summary>
        /// ConnectToConsulMenu, DisconnectMenu and ExitMaintenanceModeMenu follow this member. Each
        /// is a separate string, and the interface says nothing about which of them applies in a
        /// given connection state.
        /// </summary>
        string CONNECTMENU { get; }
        string ConnectToConsulMenu { get; }

        string DisconnectMenu { get; }

        string ExitMaintenanceModeMenu { get; }

        string NEWDOSSIERMENU { get; }

        string NewHyperCardMenu { get; }

        string NEWCHARTMENU { get; }

        string NEWGRIDMENU { get; }

        string NEWDATASETMENU { get; }

        string NEWFOLDERMENU { get; }
        /// <summary>
        /// This and the next member are two variants beside plain NEWFOLDERMENU. Choosing which
        /// caption to show falls to the caller, since the interface carries no selection logic.
        /// </summary>
        string NEWFOLDER_FROMOBJ_MENU { get; }

        string NEWFOLDER_FROMITEMS_MENU { get; }

        string NEWWORKSTATIONMENU { get; }

        string NEWAPPLICATIONMENU { get; }

        string OPENLOCALDOSSIERMENU { get; }
        string GETINFOMENU { get; }

        string COPYTOMENU { get; }

        string MOVEMENU { get; }

        string RENAMEMENU { get; }

        string DELETEMENU { get; }

        string OPENMENU { get; }

        string OpenDossierInPauseModeMenu { get; }

        string OpenInBrowserMenuText { get; }

        string RemoveFromLibraryMenuText { get; }

        string CLOSEWINDOWMENU { get; }

        string QUITMENU { get; }

        /// <summary>
        /// CopyLink, Copy and COPIED are three distinct members. COPYMENU and
        /// COPYTO_BUTTON_CAPTION, further down, are separate members again, so changing one of them
        /// changes none of the others.
        /// </summary>
        string CopyLink { get; }

        string Copy { get; }

        string COPIED { get; }

        string NEWDOSSIER_FROM_MENU { get; }

        string GET_LINK_MENU { get; }

        string SEND_TO_LIBRARIES_MENU { get; }

        string LibraryAccessMenu { get; }
        string MANAGE_SECURITY_ACCESS_MENU { get; }

        string DOWNLOAD_EVRELOR_FILE_MENU { get; }

        string SHARE_OBJECT_MENU { get; }

        string EXPORT_TO_PDF { get; }

        string CERTIFY { get; }

        string DECERTIFY { get; }

        string NEWDOSSIER_FROM_CLIENT_OBJECT_MENU { get; }
        string NewHyperCardFromDatasetMenu { get; }

        string NEWDOSSIER_FROM_CLIENT_OBJECT_COUNTS_MENU { get; }

        string EDIT_DATASET_MENU { get; }

        string REFRESH_DATASET_MENU { get; }

        string SCHEDULE_DATASET_MENU { get; }

        string OpenScriptMenu { get; }

        string DownloadScriptMenu { get; }

        string UploadScriptMenu { get; }

        /// <summary>
        /// Several failure messages are declared inside the menu region next to the script items
        /// they match by name. #region only folds lines in the editor, so their place here does not
        /// affect the compiled interface.
        /// </summary>
        string DownloadScriptFailed { get; }

        string OpenScriptFailed { get; }

        string UnknownFileExtension { get; }
        string GetScriptContentFailed { get; }
        string SaveScriptContentFailed { get; }
        string EDITMENU { get; }
        string COPYMENU { get; }

        string PASTEMENU { get; }

        string SELECTALLMENU { get; }

        string INSERTMENU { get; }

        string BROWSEOBJECTS_MENU { get; }

        string InsertDatasetMenu { get; }

        string ImportNewDatasetMenu { get; }

        string ImportExistingDatasetMenu { get; }

        string ImportExistingObjectMenu { get; }

        string FORMATMENU { get; }

        string VIEWMENU { get; }

        string SMARTMODEMENU { get; }

        string FOLDERMODEMENU { get; }

        string ASICONSMENU { get; }

        string ASLISTMENU { get; }

        string ARRANGEBYMENU { get; }

        string SORTBYMENU { get; }

        string WINDOWMENU { get; }

        string BRINGFRONTMENU { get; }

        string HELPMENU { get; }

        string ONLINEHELPMENU { get; }

        string OnlinePrivacyMenu { get; }

        string DOWNLOAD_R_MENU { get; }

        string ABOUTWORKSTATIONMENU { get; }

        string DossierHelpMenu { get; }

        string ITEMS_SELECTED_INFO { get; }

        string SIGNINMENU { get; }

        string SIGNOUTMENU { get; }

        string START_CLOUD_MENU { get; }

        string STOP_CLOUD_MENU { get; }

        string RESTART_CLOUD_MENU { get; }

        string TERMINATE_CLOUD_MENU { get; }

        string CLOUD_ENVIRONMENT_MANAGEMENT_MENU { get; }

        string DOSSIER_PROPERTIES_MENU { get; }

        string DOSSIER_FORMATTING_MENU { get; }

        string CreateNewPaletteMenu { get; }

        string CustomPalettesMenu { get; }

        string CustomThemesMenu { get; }

        string DOSSIER_DEFAULT_THEME_MENU { get; }

        string DossierLightThemeMenu { get; }

        string DOSSIER_DARK_THEME_MENU { get; }

        string TOOLS_MENU { get; }

        string VizBuilderMenu { get; }

        string VizBuilderTitle { get; }
        #endregion

        /// <summary>
        /// The region ends here only for editor grouping. Members after it belong to the same
        /// interface and behave no differently from those inside it.
        /// </summary>
        string SORTBY_CONTROL_NAME { get; }

        string ARRANGEBY_CONTROL_NAME { get; }

        string ADVANCED_ACL_MANAGEMENT_TITLE { get; }

        string DeleteObjectWarning { get; }

        string DELETE_OBJECTS_WARNING { get; }

        /// <summary>
        /// This member and the six cloud-expiry members after it cover time left before and after
        /// expiry. No thresholds live in the interface, so the caller must work out the remaining
        /// time and pick the matching string.
        /// </summary>
        string CLOUD_ENVIRONMENT_EXPIRED_DAYS_LEFT { get; }

        string CLOUD_ENVIRONMENT_WILL_EXPIRE_TODAY { get; }

        string CLOUD_ENVIRONMENT_WILL_EXPIRE_ONEHOUR { get; }

        string CLOUD_ENVIRONMENT_EXPIRED_ONEHOUR { get; }

        string CLOUD_ENVIRONMENT_EXPIRED_TODAY { get; }

        string CLOUD_ENVIRONMENT_EXPIRED_ONEDAY_AGO { get; }

        string CLOUD_ENVIRONMENT_EXPIRED_AGO { get; }

        string NEWDOSSIER_DEFAULT_NAME { get; }
        string NEWFOLDER_DEFAULT_NAME { get; }

        string UNTITLEDDOSSIER_NAME { get; }

        string EDITOR_WINDOW_NAME { get; }

        string NEWDATASET_DEFAULT_NAME { get; }

        /// <summary>
        /// The several save prompts that follow are independent strings. A caller closing,
        /// downloading or sending to a library must request the one for its own case.
        /// </summary>
        string PROMPT_USER_SAVECHANGES_BEFORE_CLOSEDOSSIER { get; }
        string PromptUserChangesInPauseMode { get; }

        string PromptUserSaveDossierMessageTitle { get; }

        string PromptUserSaveAsBeforeCloseEVRELOR { get; }

        string ConfirmDiscardChangesBeforeCloseEVRELOR { get; }

        string PromptUserSaveChangesBeforeDownloadEVRELOR { get; }

        string PromptUserSaveChangesBeforeSendToLibrary { get; }

        string DownloadCompleted { get; }

        string GENERAL_SELECT_DATASET_DIALOG_WARNING { get; }

        /// <summary>
        /// ERROR_CAPTION, WARNING_CAPTION and INFO_CAPTION are separate members. Showing a dialog
        /// with the wrong one compiles without error, so the caller must match the caption to the
        /// message kind.
        /// </summary>
        string ERROR_CAPTION { get; }

        string SelectFileDialogCaption { get; }

        string WARNING_CAPTION { get; }
        string INFO_CAPTION { get; }
        string UNKNOWN { get; }
        string OPEN_EXTERNAL_URL_CONFIRMATION { get; }

        string DoNotShowThisMessage { get; }

        string Unlimited { get; }

        string DefaultQuota { get; }

        string OpenInBrowser { get; }

        string OPEN_EXTERNAL_INVALID_URL_FAILED { get; }

        string INVALID_EMPTY_URL_ERROR { get; }

        string URL_CANNOT_CONNECTED { get; }

        /// <summary>
        /// The button captions from here to INSERT_DOSSIER_BUTTON_CAPTION are separate from OKText
        /// and CancelText further down. The two sets are different members and can hold different
        /// text.
        /// </summary>
        string OK_BUTTON_CAPTION { get; }

        string CANCEL_BUTTON_CAPTION { get; }

        string MOVETO_BUTTON_CAPTION { get; }

        string COPYTO_BUTTON_CAPTION { get; }

        string SAVE_PUBLISH_BUTTON_CAPTION { get; }

        string INSERT_DOSSIER_BUTTON_CAPTION { get; }

        string LocalFilesProjectName { get; }

        string LOCAL_FILE_ENVIRONMENT_NAME { get; }

        string FAILED_DOWNLOAD_FILE { get; }

        /// <summary>
        /// The CONNECTION_ members here, plus the PascalCase connection and library messages after
        /// them, each cover one failure case. Nothing maps an error condition to a member, so the
        /// caller chooses the string for the failure it detected.
        /// </summary>
        string CONNECTION_ERROR_TITLE { get; }
        
        string CONNECTION_INVALID { get; }
        
        string CONNECTION_CLEAN_CACHE_CONFIRMATION { get; }

        string CONNECTION_INVALID_CREDENTIALS { get; }

        string CONNECTION_INVALID_ISERVER { get; }

        string CONNECTION_INVALID_REST_SERVER { get; }

        string CONNECTION_NOT_SUPPORTED_REST_SERVER { get; }

        string ConnectionInvalidAlreadyFound { get; }

        string ConnectingEnvironmentNotFound { get; }

        string CantConnectToLibrary { get; }

        string LibraryServerOutdated { get; }

        /// <summary>
        /// Declared beside LibraryServerOutdated and LibraryServerOutdatedDetail. Which of the
        /// three a caller shows, and how version text is combined with this one, is left to the
        /// caller.
        /// </summary>
        string LibraryServerOutdatedWithVersion { get; }

        string LibraryServerOutdatedDetail { get; }

        string CONNECTION_INVALID_ENVIRONMENTNAME_ALREADY_FOUND { get; }

        string CONNECTION_WELCOME_TITLE { get; }

        string CONNECTION_NEW_ENV_TITLE { get; }

        string CONNECTION_EDIT_ENV_TITLE { get; }

        string CANNOT_CONNECT_GETTING_STARTED_PAGE { get; }

        string USER_NAME_INVALID_MESSAGE { get; }

        string CHANGED_PASSWORDS_DO_NOT_MATCH { get; }

        string LOAD_MSTRC_FILE_FAILED { get; }

        string INVALID_ENVIRONMENT_SERVER_URL_ERROR { get; }

        string GET_LINK_FOR { get; }

        /// <summary>
        /// The security-cloud failure messages from here through TERMINATE_SECURITY_CLOUD_FAILED
        /// line up one per operation with the START_, STOP_, RESTART_ and TERMINATE_ cloud menu
        /// items above. Adding an operation means adding both a menu member and a failure member.
        /// </summary>
        string LOGIN_SECURITY_CLOUD_FAILED { get; }

        string RESET_SECURITY_CLOUD_PASSWORD_FAILED { get; }

        string RESET_PASSWORD_FAILED_INVALID_EMAIL { get; }

        string RESET_SECURITY_CLOUD_PASSWORD_SUCCESS { get; }

        string LOAD_SECURITY_CLOUD_FAILED { get; }

        string START_SECURITY_CLOUD_FAILED { get; }

        string STOP_SECURITY_CLOUD_FAILED { get; }

        string RESTART_SECURITY_CLOUD_FAILED { get; }

        string TERMINATE_SECURITY_CLOUD_FAILED { get; }

        string TerminateCloudConfirmation { get; }

        string FORGOT_PASSWORD_INVALID_EMAIL_MESSAGE { get; }

        /// <summary>
        /// This and the next three members form four separate reasons for refusing the same kind of
        /// request. The caller must decide which condition applies before reading one.
        /// </summary>
        string CANNOT_GETBINARY_WHILE_DISCONNECTED { get; }

        string CANNOT_GETBINARY_WHILE_CONFLICT { get; }

        string CANNOT_GETBINARY_WHILE_PROCESSING { get; }

        string CANNOT_GETBINARY_FOR_INSERT { get; }

        /// <summary>
        /// CONFIRM_REPLACE_OBJECT and EXISTING_OBJECT_FOUND are separate strings. Each caller
        /// decides which one to show in a replace-or-keep flow.
        /// </summary>
        string CONFIRM_REPLACE_OBJECT { get; }

        string EXISTING_OBJECT_FOUND { get; }

        string FAILED_INSERT_OBJECT { get; }

        string FAILED_INSERT_MULTIPLE_OBJECTS { get; }

        string FAILED_INSERT_MULTIPLE_OBJECTS_DIFF_ENV { get; }

        string FAILED_INSERT_NEEDS_SAVE { get; }

        string FAILED_INSERT_OBJECT_GENERIC { get; }

        string FAILED_INSERT_INVALID_OBJECT_DETAIL { get; }

        string LOAD_DESKTOP_DLL_FAILED { get; }

        string FAILED_SAVE_OBJECT { get; }

        string SAVE_ARGUMENTS_MISSING { get; }

        string CANNOT_PUBLISH_SELECTED_DOSSIER { get; }

        string INVALID_LOCALFILE_TO_PUBLISH { get; }

        string DO_MANIPULATION_FAILED { get; }

        string ERROR_OPENING_EDITOR_OBJECT { get; }

        string ERROR_OPENING_VIZ_BUILDER { get; }

        string NO_AVAILABLE_ENVIRONMENT { get; }

        string FOLDER_CREATION_NOT_SUPPORTED { get; }

        string FOLDER_CREATION_FAILED { get; }

        string PASTE_OBJECT_FAILED { get; }

        string RENAME_OBJECT_FAILED { get; }

        string MOVE_OBJECT_FAILED { get; }

        string DELETE_OBJECT_FAILED { get; }

        string LOAD_OBJECTS_FAILED { get; }

        string LOAD_OBJECT_TELEMETRY_FAILED { get; }

        string LOAD_LICENSE_TELEMETRY_FAILED { get; }

        string LoadDataFailed { get; }

        string PlatformAnalyticsProjectNotFound { get; }

        /// <summary>
        /// The two members after this warning, KEEP_SERVER_VERSION and KEEP_BOTH_VERSION, are
        /// independent strings. Any pairing of them with this warning is made by the caller.
        /// </summary>
        string CONFIRMATION_BEFORE_OVERWRITE_WARNING { get; }

        string KEEP_SERVER_VERSION { get; }

        string KEEP_BOTH_VERSION { get; }

        string CHANGE_CERTIFICATION_FAILED { get; }

        string INSUFFICIENT_CERTIFICATION_PRIVILEGE { get; }

        string ERROR_GENERIC { get; }

        string ERROR_COULD_NOT_UPDATE_VIEW { get; }

        string CANNOT_CONNECT_WHILE_PROVISIONING { get; }

        string TRY_OPEN_RSD_FAILED { get; }
        string TRY_OPEN_DOSSIER_FAILED { get; }

        string CHANGE_COVERPAGE_FAILED { get; }

        string TRY_COPY_LINK_FAILED { get; }

        /// <summary>
        /// This and the following members come in pairs of a short text and a _DETAIL text for
        /// datasets, data preparation and applications. The interface does not bind each pair
        /// together, so a dialog needing both must read both members.
        /// </summary>
        string CANNOT_CREATE_DATASET_INFO { get; }
        string CANNOT_CREATE_DATASET_INFO_DETAIL { get; }

        string CANNOT_CREATE_DATAPREP_INFO { get; }
        string CANNOT_CREATE_DATAPREP_INFO_DETAIL { get; }

        string CANNOT_CREATE_APPLICATION_INFO { get; }
        string CANNOT_CREATE_APPLICATION_INFO_DETAIL { get; }

        string APPLICATION_NAME_EMPTY { get; }

        string APPLICATION_NAME_EXISTS { get; }

        string CREATE_APPLICATION_FAILED { get; }

        string FIND_APPLICATION_FAILED { get; }
        string OpenObjectEditorFailed { get; }

        string CannotCreateHyperCardInfo { get; }
        string CannotCreateHyperCardInfoDetail { get; }

        string CannotEditHyperCardInfo { get; }

        string CannotEditHyperCardInfoDetail { get; }
        string FAILED_PROPERTIES_UPDATE { get; }

        string FAILED_UPDATE_ACL_WITHOUT_CHANGE { get; }
        string COPY_TO_CLIPBOARD_FAILURE { get; }
        string INVALID_TAB_CONTROL_INDEX { get; }

        string INVALID_SOURCE_OBJECT { get; }
        string FAILED_GET_FULL_OBJECT { get; }
        string INVALID_USER_OR_GROUP { get; }

        string LoadAppAccessInfoFailed { get; }

        string GetCacheGoverningFailed { get; }

        string GetDataQuotaFailed { get; }

        string ServerSettingNotExist { get; }

        string ProjectSettingNotExist { get; }

        string InvalidIntegerText { get; }

        /// <summary>
        /// The interface does not enforce placeholders. If a caller passes this text to
        /// string.Format, the number of arguments must cover every index the resource text uses, or
        /// string.Format throws FormatException.
        /// </summary>
        string MaxMemoryExceedTextFormat { get; }

        string CacheFormatParseFailed { get; }

        string UpdateCacheGoverningFailed { get; }

        string UpdateDataEngineVersionFailed { get; }

        string UpdateQuotaSettingFailed { get; }

        string InvalidQuotaSizeText { get; }

        string FAILED_TO_ADD_TRUSTEE { get; }

        string ArgumentsMissingAdditional { get; }

        string PUBLISH_ARGUMENTS_MISSING { get; }

        string PUBLISH_OBJECTS_ENVIRONMENT_DIFFERENT { get; }

        string PUBLISH_OBJECTS_EXCEED_MAX { get; }

        string PUBLISH_OBJECTS_NO_DOSSIERS { get; }

        string PUBLISH_FAILED { get; }

        string UNPUBLISH_SUCCEED { get; }

        /// <summary>
        /// This is one of several members ending in Format. The same string.Format rule applies:
        /// passing fewer arguments than the text's highest placeholder index needs throws at run
        /// time, not at compile time.
        /// </summary>
        string UnpublishObjectFailedFormat { get; }

        string GET_PUBLISHINFO_FAILED { get; }

        string CANNOT_SEND_PUBLISH_EMAIL { get; }

        string TRY_SET_CLIPBOARD_FAILED { get; }

        string SEND_TO_LIBRARIES_FAILED { get; }

        string GENERAL_MERGE_DATASET_WARNING { get; }

        string NO_DATASET_SELECTED_WARNING { get; }

        string ONE_DATASET_SELECTED_WARNING { get; }

        string USER_CANCEL_WARNING { get; }

        string UNSUPPORTED_OBJECT_SELECTED_WARNING { get; }

        string INVALID_ID_PROVIDED { get; }

        string INVALID_VALUE_PROVIDED { get; }

        string INVALID_ACTION_PROVIDED { get; }

        string INVALID_LIST_PROVIDED { get; }
        /// <summary>
        /// Many SortBy and ArrangeBy tooltip members are spread through the block that starts here
        /// rather than kept together. Finding every member for a sort or arrange option means
        /// searching by name suffix.
        /// </summary>
        string ByNameSortByTooltip { get; }

        string MyLibrary_NOCONNECTIONBODY { get; }

        string AuthenticationModeStandardTooltip { get; }

        string BackwardNavTooltip { get; }

        string EnvironmentNameFieldText { get; }
        string ProjectSelectionPrompt { get; }

        string AuthenticationModeLDAPTooltip { get; }

        string ByServerSortByTooltip { get; }

        string MyLibrary_BODY { get; }

        string Datasets_TITLE { get; }

        string SearchAnimationText { get; }

        string PasteImageURLName { get; }

        string AuthModeText { get; }

        string PublishFailed_Caption { get; }

        string ByApplicationArrangeByTooltip { get; }

        string ManuallyEnterInformationTooltip { get; }

        string ContinueTooltip { get; }

        /// <summary>
        /// This is one of eight AuthModes_Desc_ members: Basic, Kerberos, USHER, Standard, SAML,
        /// Warehouse, Trusted and LDAP. They are scattered, not adjacent, so a caller mapping an
        /// authentication mode to its description must list them by name.
        /// </summary>
        string AuthModes_Desc_Basic { get; }

        string DefaultAccessTooltip { get; }

        string RemoveText { get; }

        string GenerateConnectionFileConstant { get; }

        string ByKindSortByTooltip { get; }

        string ForgotPasswordText { get; }

        string DeleteText { get; }

        string SelectAFileText { get; }

        string SelectSampleImageName { get; }

        string ConnectText { get; }

        string RememberMeCheckBoxText { get; }

        string MyLibrary_TITLE { get; }

        string FolderModeTooltip { get; }

        string Reports_TITLE { get; }

        string SendToUsersLibraryText { get; }

        string MultipleObjectsTitleText { get; }

        string AuthModes_Desc_Kerberos { get; }

        string SaveLocalText { get; }

        string ByDateModifiedSortByTooltip { get; }

        string ByDateLastOpenedSortByTooltip { get; }

        /// <summary>
        /// This is one of six Permission_ members: Modify, FullControl, Default, Deny, Custom and
        /// View. They are declared far apart, and the matching ...AccessTooltip members are
        /// separate strings, so a label and its tooltip can change independently.
        /// </summary>
        string Permission_Modify { get; }

        string NoneSortByTooltip { get; }

        string CreatedText { get; }

        string SignInDialogTopText { get; }

        string Permission_FullControl { get; }

        string SaveText { get; }

        string UnsupportedObjectTooltip { get; }

        string SmartModeTooltip { get; }

        string CancelTooltip { get; }

        string DenyAccessTooltip { get; }

        string ProjectSelectionTitle { get; }

        string PasswordChangeText { get; }

        string AsListTooltip { get; }

        string ConnectAsText { get; }

        string ByConnectionStatusSortByTooltip { get; }

        string OwnerText { get; }

        string LocationText { get; }

        string SearchBoxTooltip { get; }

        string NoAccountText { get; }

        string CustomAccessTooltip { get; }

        string AuthModes_Desc_USHER { get; }

        string ModifiedText { get; }

        string DataEngineVersionText { get; }

        string FailedToLoadDataEngineVersionText { get; }

        string NoPrivilegeForAction { get; }

        string DataEngineVersionTooltipText { get; }

        string CurrentVersionText { get; }

        string SendRestPasswordEmailText { get; }

        string AsIconsTooltip { get; }

        string RecentConnectionsText { get; }

        string UsernameFieldText { get; }

        string EnvironmentURLFieldText { get; }

        string Datasets_BODY { get; }

        string DefaultSearchBoxText { get; }

        string CertifiedWithFormatText { get; }

        string ModifyAccessTooltip { get; }

        string AuthModes_Desc_Standard { get; }

        string Permission_Default { get; }

        string ByDateCreatedArrangeByTooltip { get; }

        string RetypePasswordFieldText { get; }

        string MaximizeTooltip { get; }

        string AuthModes_Desc_SAML { get; }

        string Permission_Deny { get; }

        string VersionText { get; }

        string NewPasswordFieldText { get; }

        string FullControlAccessTooltip { get; }

        string CascadePermissionText { get; }

        string ViewAccessTooltip { get; }

        string CreateNewDossierTooltip { get; }

        string ServerNameText { get; }

        string PasswordChangeTitle { get; }

        string OKText { get; }

        string ByKindArrangeByTooltip { get; }

        string ConnectedText { get; }

        string Dossiers_TITLE { get; }

        string ByDateLastOpenedArrangeByTooltip { get; }

        string RemoveFileTooltip { get; }

        string Permission_Custom { get; }

        string ACLSearchUserText { get; }

        string PropertiesText { get; }

        string SecurityText { get; }

        string UsageText { get; }

        string CertificationStampTooltip { get; }

        string Publishing_Caption { get; }

        string ByOwnerSortByTooltip { get; }

        string CompanyWebsiteInfo { get; }

        string NotesText { get; }

        string CreateAccountText { get; }

        string ByNameArrangeByTooltip { get; }

        string AdvancedText { get; }

        string ByEnvironmentArrangeByTooltip { get; }

        string CreateNewDatasetTooltip { get; }

        string IDText { get; }

        string FullControlText { get; }

        string MyLibrary_NOCONNECTIONTITLE { get; }

        string ForgotPasswordDialogTopText { get; }

        string CancelText { get; }

        string ByDateModifiedArrangeByTooltip { get; }

        /// <summary>
        /// The name is used exactly as declared. Any caller has to match this spelling, which
        /// differs from the other ArrangeBy tooltip names.
        /// </summary>
        string ByOwnderArrangeByTooltip { get; }

        string DescriptionText { get; }

        string CoverPageLinkText { get; }

        string PasswordFieldText { get; }

        string ContinueText { get; }

        string SendToLibrariesSearchBoxText { get; }

        string CloseTooltip { get; }

        string CloseText { get; }

        string PublishSuccess_Caption { get; }

        string AuthModes_Desc_Warehouse { get; }

        string NoUsersFoundText { get; }

        string NoUserGroupsFoundText { get; }

        string DescendSortByTooltip { get; }

        string KindText { get; }

        string EnterValidEnvironmentURLText { get; }

        string ServerURLText { get; }

        string ForwardNavTooltip { get; }

        string LongDescriptionText { get; }

        string ByServerStatusSortByTooltip { get; }

        string MyLibrary_MULTTITLE { get; }

        string DossierTrademarkTitle { get; }

        string ByCreatedSortByTooltip { get; }

        string CertifyCheckboxText { get; }

        string AscendSortByTooltip { get; }

        string MobileConfigurationURLText { get; }

        string Permission_View { get; }

        string Documents_TITLE { get; }

        string MinimizeTooltip { get; }

        string SelectAFileTooltip { get; }

        string AuthModes_Desc_Trusted { get; }

        string MyLibrary_GREETING { get; }

        string AuthModes_Desc_LDAP { get; }

        string DragAndDropConnectionFileText { get; }

        string ByProjectSortByTooltip { get; }

        string LoginAuthenticationTitleText { get; }

        string PortText { get; }

        string ConnectTooltip { get; }

        string AddText { get; }

        string Dossiers_BODY { get; }

        string Dossiers_NEW { get; }

        string NoneArrangeByTooltip { get; }

        string CommunityText { get; }

        /// <summary>
        /// The user, group and security-role failure messages from here on are each tied to one
        /// request. The caller picks the message for the request that failed.
        /// </summary>
        string GET_USERS_GROUPS_FAILED { get; }

        string GET_SECURITY_ROLES_FAILED { get; }

        string ALL_APPLICATIONS { get; }

        string InheritedFromSecurityRole { get; }

        string GET_GROUP_MEMBERS_FAILED { get; }

        string APPLICATIONS_ACCESS { get; }

        string NEWUSERMENU { get; }

        string NEWUSERGROUPMENU { get; }

        string EditUserOrGroupMenu { get; }

        string USER_ACTIVITY_MENU { get; }

        string LOGIN_ID_UNAVAILABLE { get; }

        string CREATE_NEW_USER_TEXT { get; }

        /// <summary>
        /// The user and user-group messages below come in CANNOT_... and CANNOT_..._DETAIL pairs
        /// for create, delete and save. As with the other pairs, a dialog showing both must read
        /// each member.
        /// </summary>
        string CANNOT_CREATE_NEW_USER { get; }

        string CANNOT_CREATE_NEW_USER_DETAIL { get; }

        string CANNOT_DELETE_USER { get; }

        string CANNOT_DELETE_USER_DETAIL { get; }

        string CANNOT_SAVE_USER { get; }

        string CANNOT_SAVE_USER_DETAIL { get; }

        string INVALID_ENUM_PROVIDED { get; }

        string CannotUpdateUserEmailAddress { get; }

        string CannotCreateUserEmailAddress { get; }

        string CannotLoadUserEmailAddress { get; }

        string CreateUserText { get; }

        string CreateGroupText { get; }

        string ConfirmPasswordFieldText { get; }

        string UserMustChangePasswordFieldText { get; }

        string ActiveUserFieldText { get; }

        string InvitationEmailNewPasswordFieldText { get; }

        string AddUserGroupsSearchBoxText { get; }

        string ApplicationText { get; }

        string RolesFieldText { get; }

        string EnvironmentFieldText { get; }
        string FullNameFieldText { get; }

        string EmailAddressFieldText { get; }

        string LoginIDFieldText { get; }

        string RemoveAccessText { get; }

        string UsersSearchText { get; }

        string UserGroupsSearchText { get; }

        string CreateNewUserorGroupTooltip { get; }

        string EveryoneGroupToolTip { get; }

        string DeleteUserText { get; }

        string DeleteGroupText { get; }

        string CREATE_NEW_USER_GROUP_TEXT { get; }

        string CANNOT_DELETE_USER_GROUP { get; }

        string CANNOT_DELETE_USER_GROUP_DETAIL { get; }

        string CANNOT_CREATE_NEW_USER_GROUP { get; }

        string CANNOT_CREATE_NEW_USER_GROUP_DETAIL { get; }

        string CANNOT_SAVE_USER_GROUP { get; }

        string CANNOT_SAVE_USER_GROUP_DETAIL { get; }

        string UserGroupNameFieldText { get; }

        /// <summary>
        /// These validation messages each name one rule, such as an empty login ID, full name,
        /// group or email, an invalid email, mismatched passwords or an empty password. The checks
        /// themselves happen elsewhere: this interface only supplies the text.
        /// </summary>
        string LOGINID_NOT_EMPTY { get; }

        string FullNameNotEmpty { get; }

        string UserGroupNotEmpty { get; }

        string EMAIL_NOT_EMPTY { get; }

        string EMAIL_NOT_VALID { get; }

        string PASSWORDS_DO_NOT_MATCH { get; }

        string InvalidEmptyPassword { get; }

        string CANNOT_CREATE_USER_USERGROUP { get; }

        string CANNOT_CREATE_USER_USERGROUP_INFO_DETAIL { get; }

        string SelectEnvironmentDisplayRolesText { get; }

        string NO_ACCESS_TEXT { get; }

        string MembersTabHeaderText { get; }

        string MembersText { get; }

        string AddMembersSearchBoxText { get; }

        string USER_GROUP_NAME_UNAVAILABLE { get; }

        string CANNOT_GET_USER_INFO_MESSAGE { get; }

        string CANNOT_GET_PROJECTS_ROLES_MESSAGE { get; }

        string CANNOT_GET_USER_GROUP_INFO_MESSAGE { get; }

        string SelectEnvironmentText { get; }

        /// <summary>
        /// AboutWindowTitleFormat, VersionFormat and FrameworkBuildVersionFormat are meant by name
        /// for composing text. The interface carries no argument count for them, so each caller's
        /// format arguments must match the stored text.
        /// </summary>
        string AboutWindowTitleFormat { get; }

        string VersionFormat { get; }

        string FrameworkBuildVersionFormat { get; }

        /// <summary>
        /// The email members from here to EMAIL_USERNAME are separate pieces. Any message built
        /// from them is put together by the caller in whatever order it chooses.
        /// </summary>
        string EMAIL_NEW_USER_CREATED_SUBJECT { get; }

        string EMAIL_GREETING { get; }

        string EMAIL_INVITE { get; }

        string EMAIL_WEB_TEXT { get; }

        string EMAIL_MOBILE_TEXT { get; }

        string EMAIL_CREDENTIALS { get; }

        string EMAIL_PASSWORD { get; }

        string EMAIL_USERNAME { get; }

        string CANNOT_SEND_NEW_USER_EMAIL { get; }

        string VIEW_IN_APP_DISCLAIMER { get; }

        string DownloadCompletedFormat { get; }

        string SelectAnotherFileTooltip { get; }

        /// <summary>
        /// The publisher and receiver subjects and bodies below each have a _MULTIOBJ twin. The
        /// caller chooses between the single and multiple forms by the number of objects, since the
        /// interface holds no count.
        /// </summary>
        string EMAIL_PUBLISHER_SUBJECT { get; }
        string EMAIL_PUBLISHER_SUBJECT_MULTIOBJ { get; }

        string EMAIL_RECEIVER_SUBJECT { get; }
        string EMAIL_RECEIVER_SUBJECT_MULTIOBJ { get; }

        string EMAIL_PUBLISHER_BODY { get; }
        string EMAIL_PUBLISHER_BODY_MULTIOBJ { get; }

        string EMAIL_RECEIVER_BODY { get; }
        string EMAIL_RECEIVER_BODY_MULTIOBJ { get; }

        string OBJECT_TYPE_REQUIRED { get; }

        string OBJECT_ID_REQUIRED { get; }

        string ViewRelatedContentMenu { get; }
        string VIEW_IN_BROWSER_MENU { get; }

        string SaveAsLocalText { get; }

        string InsertFromLocalText { get; }

        string InnerExceptionInfo { get; }

        string CannotFindPA { get; }

        string CannotFindPADetail { get; }

        string UpdatePAConfigFailed { get; }

        string OtherEnvironment { get; }

        string LoadPlatformAnalyticsPageFailed { get; }

        string DeveloperModeTitle { get; }

        string SendDiagnosticsFailed { get; }

        string GetDiagnosticsDataFailed { get; }

        string SaveToServerInfo { get; }

        string UserManagement_TITLE { get; }

        string UserManagement_BODY { get; }

        string Folder_TITLE { get; }

        string Folder_DISCONNECTEDSELECTIONTITLE { get; }

        string Folder_NOENVIRONMENTSTITLE { get; }

        string Folder_BODY { get; }

        string Folder_DISCONNECTEDSELECTIONBODY { get; }

        string Folder_NOENVIRONMENTSBODY { get; }


        //Remove shortcut from library
        string RemoveShortcutFromLibraryFailed { get; }
        string RemoveShortcutFromLibraryArgumentsMissing { get; }
        string RemoveShortcutFromLibraryAdditionalMessage { get; }
        string RemoveShortcutFromLibraryMessage { get; }

        string SelectText { get; }

        string SelectDatasetForHyperCardText { get; }

        string PLUGIN_COMMAND_EXECUTE_ERROR { get; }

        /// <summary>
        /// This belongs by name to the remove-shortcut group above but is declared apart from it.
        /// Order within an interface has no effect, so it works the same wherever it sits.
        /// </summary>
        string RemoveShortcutConfirmMessage { get; }

        string Add_Filter_Caption { get; }

        string Edit_Filter_Caption { get; }

        string Delete_Filter_Caption { get; }

        string Fetch_Row_Filter_Failed { get; }

        string Update_Row_Filter_Failed { get; }

        string LoadRowLevelFilterPageFailed { get; }

        string LoadMessageBundleFailed { get; }

        /// <summary>
        /// This member and the nine certificate-expiry members after it run from longest to
        /// shortest time remaining and end with CertificateExpired. No time thresholds live here,
        /// so the caller must compute the remaining time and pick the matching member.
        /// </summary>
        string CertificateWillExpireInFewYears { get; }
        string CertificateWillExpireInLessThan2Years { get; }
        string CertificateWillExpireInLessThan1Year { get; }
        string CertificateWillExpireInLessThan1Month { get; }
        string CertificateWillExpireInLessThan2Days { get; }
        string CertificateWillExpireIn24Hours { get; }
        string CertificateWillExpireInLess60Minutes { get; }
        string CertificateWillExpireInLess60Seconds { get; }
        string CertificateWillExpireToday { get; }
        string CertificateExpired { get; }

        string EmptyCertificateText { get; }

        string GetCertificatesFailed { get; }

        string GetPreviewCertificateFailed { get; }

        string DownloadCertificateFailed { get; }

        string VLDBSettingText { get; }

        string VLDBText { get; }

        string VLDBInitializeFailed { get; }

        string VLDBExportFailed { get; }

        string VLDBEditMode { get; }

        string GetTopologyMachinesFailed { get; }

        string GetTopologyServicesFailed { get; }

        string GetTopologyInfoFailed { get; }

        /// <summary>
        /// The Consul members from here to StopConsulServiceFailed cover a confirm-then-act flow: a
        /// title, detail and button text for start and for stop, then login dialog text and failure
        /// messages. The interface does not enforce the sequence.
        /// </summary>
        string PromptForConsulLogin { get; }

        string ConfirmStartConsulServiceTitle { get; }

        string ConfirmStartConsulServiceDetail { get; }

        string ConfirmStartButtonText { get; }

        string ConfirmStopConsulServiceTitle { get; }

        string ConfirmStopConsulServiceDetail { get; }

        string ConfirmStopButtonText { get; }

        string ConsulSSHLoginDialogTitle { get; }

        string ConsulSSHLoginDialogMessage { get; }

        string ConsulSSHLoginDialogDetailMessage { get; }

        string ConsulSSHLoginOKButtonText { get; }

        string StartConsulServiceFailed { get; }

        string StopConsulServiceFailed { get; }

        string ConnectionAuthenticationModeNotSupported { get; }

        string EnvironmentLoggedOutText { get; }

        string SwitchToMaintenanceModePromptDetail { get; }

        string StopCommandInfoMessage { get; }

        string StartCommandInfoMessage { get; }

        /// <summary>
        /// This is another member ending in Format. If the caller passes it to string.Format, it
        /// must supply enough arguments for every placeholder in the stored text.
        /// </summary>
        string UnPublishFromUserConfirmationFormat { get; }

        string ServiceCantBeControlledNoSSH { get; }

        string NoAccessText { get; }

        string NotAvailableText { get; }

        string SaveMenu { get; }

        string SaveAsMenu { get; }

        string ErrorGeneratingManifestFile { get; }

        string DeveloperMenu { get; }

        string AvailablePluginsMenu { get; }

        string AvailableLanguagesMenu { get; }

        string GeneratingTinyURL { get; }

        string ErrorGeneratingTinyURL { get; }

        string JsonParseError { get; }

        string OfficeManifestExporterTitle { get; }

        string TopologyStopIServerPromptText { get; }

        string EnvApplicationDocumentSelectionText { get; }

        string DocumentNoPrivilegeText { get; }

        string CreateNewSecurityRoleTitle { get; }

        string OpenSecurityRoleEditorFailed { get; }

        string UpdateSecurityRoleFailed { get; }

        string CreateSecurityRoleFailed { get; }

        /// <summary>
        /// The two security-role name warnings close the interface. Any new member added after them
        /// must also be implemented in every class that implements this interface.
        /// </summary>
        string EmptySecurityRoleNameWarning { get; }

        string DuplicateSecurityRoleNameWarning { get; }
    }
}
