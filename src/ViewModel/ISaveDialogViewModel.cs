using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Enums;

namespace Workstation.ViewModel
{
    /// <summary>
    /// Options and callbacks for the save dialog.
    /// </summary>
    public interface ISaveDialogViewModel
    {
        // Properties here should follow the member order of the same name IInsertDialogViewModel.

        bool CanSaveToLocal { get; set; }

        /// <summary>
        /// Marks a live dossier that has unsaved changes.
        /// </summary>
        bool IsLiveDossierModified { get; set; }

        bool CanInsertFromLocal { get; set; }

        string FileName { get; set; }

        bool IsCertifyVisible { get; set; }

        /// <summary>
        /// Separate from IsCertifyVisible, so the certify option can be shown but disabled.
        /// </summary>
        bool IsCertifyEnabled { get; set; }

        bool IsShowFileName { get; set; }

        bool IsSmartModeVisible { get; set; }

        /// <summary>
        /// When set, the user is asked before an existing object is overwritten.
        /// </summary>
        bool OverwritePrompt { get; set; }      

        string Title { get; set; }

        /// <summary>
        /// Type of the object being saved, kept so the save dialog can take it into account.
        /// </summary>
        ClientObjectType OriginalClientObjectType { get; set; }

        Predicate<IWorkstationObject> CanBeDisplayedPredicate { get; set; }

        /// <summary>
        /// Called with the chosen local path when the user saves to disk.
        /// </summary>
        void SaveToLocalCallback(Uri localFileUri);

        bool ShouldUpdateEnvironments { get; set; }

        /// <summary>
        /// Same signature as the insert dialog's OK enabler.
        /// </summary>
        Func<IWorkstationContainer, IEnumerable<IWorkstationObject>, Boolean> OKButtonEnablerFunc { get; set; }

        bool IsPromptOptionVisible { get; set; }

        /// <summary>
        /// Used to customize the Customize button content.
        /// </summary>
        string CustomizeButtonCaption { get; set; }

        /// <summary>
        /// If not (null | empty | whitespace), substitute the text displayed
        /// at the bottom of the dialog with this value (typically, the path to a dataset source
        /// or the local dossier).
        /// </summary>
        string CustomBottomPanelText { get; set; }
    }
}
