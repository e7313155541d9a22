// Stand-in for the companion editor component: the enums it shares with the program.
namespace Workstation_Integration
{
    public enum DossierEditorStatus
    {
        None,
        Normal,
        Default,
        Opened,
        Closed,
        Pause,
        // The program opens with Paused and ReadOnly and reads back Pause and OpenNonEditable: one state each.
        Paused = Pause,
        Config,
        Configuring,
        Saving,
        Publishing,
        OpenNonEditable,
        ReadOnly = OpenNonEditable,
        MenusOnly,
        RenderingStarting,
        RenderingIsInRenderingLoop,
        Error
    }

    public enum DesktopMenus
    {
        MainLibraryProject_Save,
        MainLibraryProject_SaveAs,
        MainLibraryProject_DossierProperties,
        MainDossierDelivery_ExportToPDF,
        MainDossierDelivery_EditPresentationMode,
        MainDossierDelivery_LightDossierTheme,
        MainDossierDelivery_DefaultDossierTheme,
        MainDossierDelivery_DarkDossierTheme,
        MainDossierDelivery_CustomDossierThemes,
        MainDossierDelivery_ObjectFormatting,
        MainDossierDelivery_DossierFormatting,
        MainDossierDelivery_DossierPalette,
        MainDossierDelivery_CustomDossierPalette,
        MainDossierDelivery_CreateNewCustomPalette,
        MainDossierDelivery_ViewContentsPanel,
        MainDossierDelivery_ViewDatasetsPanel,
        MainDossierDelivery_ViewEditorPanel,
        MainDossierDelivery_ViewFilterPanel,
        MainDossierDelivery_ViewFormatPanel,
        MainDossierDelivery_ViewVisualizationGallery,
        MainDossierDelivery_ViewLayerPanel
    }

    public enum WinApplicationMode
    {
        Desktop,
        Server
    }
}
