using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Options for the insert dialog.
    /// </summary>
    public interface IInsertDialogViewModel
    {
        // Properties here should follow the member order of the same name ISaveDialogViewModel.
        bool CanSaveToLocal { get; set; }

        /// <summary>
        /// Allows local files to be picked as an insert source.
        /// </summary>
        bool CanInsertFromLocal { get; set; }

        string CustomizeButtonCaption { get; set; }

        /// <summary>
        /// If not (null | empty | whitespace), substitute the text displayed
        /// at the bottom left of the dialog with this value (typically, the path to a dataset source
        /// or the local dossier, the current id of a generic datasource, etc).
        /// </summary>
        string CustomBottomPanelText { get; set; }

        bool IsCertifyVisible { get; set; }

        bool IsShowFileName { get; set; }

        bool IsSmartModeVisible { get; set; }

        FileDialogType FileDialogType { get; set; }

        /// <summary>
        /// Receives the current container and the selection and decides whether OK is enabled.
        /// </summary>
        Func<IWorkstationContainer, IEnumerable<IWorkstationObject>, Boolean> OKButtonEnablerFunc { get; set; }

        /// <summary>
        /// Write-only; filters which objects the dialog lists.
        /// </summary>
        Predicate<IWorkstationObject> CanBeDisplayedPredicate { set; }

        string Title { get; set; }

        /// <summary>
        /// Read-only browsing state of the dialog.
        /// </summary>
        MainViewModelStatus DialogWindowStatus { get; }

        /// <summary>
        /// When set, the environment list is refreshed when the dialog opens.
        /// </summary>
        bool ShouldUpdateEnvironments { get; set; }
    }
}
