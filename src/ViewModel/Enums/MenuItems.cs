/*
 * Defines MenuItems, identifiers for menu headers and commands, and MenuSectionType, the section a
 * menu entry belongs to. MenuItems values are implicit ordinals from 0, and the existing note
 * makes declaration order the build order, so inserting a member mid-list both renumbers every
 * later member and moves it in built menus. MenuSectionType carries Newtonsoft's JsonConverter
 * attribute with EnumSerializeConverter; MenuItems carries none.
 */
using Newtonsoft.Json;
using Workstation.Model.Services.Converters;

namespace Workstation.ViewModel.Enums
{
    // Definition order is the menu building order for most menu.
    public enum MenuItems
    {
        /// <summary>
        /// Value 0, so an unassigned MenuItems field reads as NotSet.
        /// </summary>
        NotSet,

        Separator,

        /// <summary>
        /// File, Edit, Insert, Format, View, Tools, Share, Window and Help are each followed
        /// directly by members sharing their prefix; EditUser and EditUserGroup sit before Edit, so
        /// the prefix alone does not place an item.
        /// </summary>
        File,

        FileNewDossierRMC,

        FileNewDossier,

        FileNewDossierFromObject,

        FileNewHyperCardFromDataset,

        FileNewFolderFromObject,

        FileNewApplicationWindow,

        FileNewFolder,

        FileNewHyperCard,

        FileDownloadEVRELORFile,

        FileExportPDF,

        FileCloseWindow,

        FileProperties,

        FileDelete,

        FileCopyTo,

        FileMoveTo,

        FileRename,

        FileConnectEnvironment,

        FileDisconnectEnvironment,

        FileQuitApplication,

        FileCreateApplication,

        FileNewEnvironment,

        FileOpenLocalDossier,

        FileCopyLink,

        FileOpen,

        FileOpenInPauseMode,

        FileCertify,

        FileDecertify,

        FileViewRelatedContent,

        FileViewInBrowser,

        FileManageSecurityAccess,

        FileUploadScript,

        FileDossierSave,

        FileDossierSaveAs,

        FileDossierProperties,

        /// <summary>
        /// From here to LibraryRemoveFromLibrary the members lack the File prefix but still come
        /// before Edit in declaration order.
        /// </summary>
        EnvironmentEdit,

        EnvironmentUpdateProjectList,

        EnvironmentConnectRest,

        EnvironmentDisconnectRest,

        EnvironmentConnectConsul,

        EnvironmentDelete,

        EditUser,

        EditUserGroup,

        DeleteUsers,

        DeleteUserOrGroup,

        DeleteSecurityRoles,

        UserActivity,

        CloudStart,

        CloudStop,

        CloudReStart,

        CloudTerminate,

        CloudConnect,

        CloudManagement,

        LibraryOpenInBrowser,

        LibraryRemoveFromLibrary,

        Edit,

        EditCopy,

        EditPaste,

        EditSelectAll,

        Insert,

        InsertBrowse,

        InsertDataset,

        ImportNewDataset,

        ImportExistingDataset,

        ImportExistingObject,

        Format,

        FormatPalette,

        FormatTheme,

        FormatObject,

        FormatDossierFormatting,

        FormatNewCustomPalette,

        FormatDarkTheme,

        FormatLightTheme,

        FormatDefaultTheme,

        FormatBuiltInPalettes,

        FormatCustomPalettes,

        FormatCustomThemes,

        View,

        ViewSmartMode,

        ViewFolderMode,

        ViewAsIcons,

        ViewAsList,

        ViewArrangeBy,

        ViewSortBy,

        ViewContentsPanel,

        ViewDatasetPanel,

        ViewEditorPanel,

        ViewFilterPanel,

        ViewFormatPanel,

        ViewVisualizationGallery,

        ViewLayerPanel,

        ViewSwitchPresentationMode,

        Tools,

        ToolsDownloadR,

        ToolsVizBuilder,

        Share,

        ShareGetLink,

        ShareSendToLibrary,

        Window,

        WindowBringAllToFront,

        WindowExistingWindow,

        Help,

        HelpOnline,

        HelpPrivacyPolicy,

        HelpAbout,

        HelpDossier,

        TopologyServiceStart,

        TopologyServiceStop,

        Project,

        DatasetEdit,

        DatasetRefresh,

        DatasetSchedule,

        ScriptOpen,

        ScriptDownload,

        Developer,

        AvailablePluginPackages,

        PluginPackageInfo,

        SupportedLanguages,

        LanguageInfo,

        Logs,

        CefLog,

        /// <summary>
        /// Last member; appending after it is the only change that keeps every existing ordinal.
        /// </summary>
        WorkstationLog
    }

    /// <summary>
    /// JsonConverterAttribute passes the true argument to the EnumSerializeConverter constructor;
    /// PluginActions and other enums here use the same pairing.
    /// </summary>
    [JsonConverter(typeof(EnumSerializeConverter), true)]
    public enum MenuSectionType
    {
        /// <summary>
        /// Value 0, the default section.
        /// </summary>
        General,

        Main,

        Create,

        Execute,

        Info,

        Share,

        Actions,

        Edit,

        Other,

        Plugin
    }
}
