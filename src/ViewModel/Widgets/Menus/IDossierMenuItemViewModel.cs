/*
 * Declares the menu view model for a dossier editor. It holds the IDossierEditor, its status and
 * work mode, config-mode and theme flags, and commands for creating, downloading, adding datasets
 * or data sources, sharing and help.
 */
using GalaSoft.MvvmLight.Command;
using Workstation_Integration;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Widgets.Menus
{
    /// <summary>
    /// Defines view model behaviors of DossierMenuItemView
    /// </summary>
    public interface IDossierMenuItemViewModel: IMenuItemViewModel
    {
        bool IsConfigMode { get; set; }

        IDossierEditor DossierEditor { get; set; }

        DossierEditorStatus DossierEditorStatus { get; set; }

        /// <summary>
        /// IsAppWorkstation is read-only here, so callers cannot switch it through this interface.
        /// </summary>
        bool IsAppWorkstation { get; }

        DossierEditorWorkMode WorkMode { get; set; }

        RelayCommand NewDossierCommand { get; }

        RelayCommand NewApplicationCommand { get; }

        RelayCommand DownloadToFileCommand { get; }

        RelayCommand CreateInsertWindowCommand { get; }

        RelayCommand AddNewDatasetCommand { get; }

        RelayCommand AddExistingDatasetCommand { get; }

        RelayCommand AddExistingDataSourceCommand { get; }

        RelayCommand SendToLibrariesCommand { get; }

        RelayCommand GetShareLinkCommand { get; }

        bool IsOriginalDarkTheme { get; set; }

        /// <summary>
        /// IsOriginalThemeSet has only a getter while IsOriginalDarkTheme is settable, so only the
        /// implementation decides when the theme counts as set.
        /// </summary>
        bool IsOriginalThemeSet { get; }

        RelayCommand DownloadRCommand { get; }

        RelayCommand OnlineDossierHelpCommand { get; }
    }
}
