/*
 * Message for a dialog that picks objects to insert. InitializeViewModelProperties configures an
 * IInsertDialogViewModel: local saving off, smart mode on, and the OK button driven by
 * CanBeInsertedPredicate. Execute passes the chosen objects, as a single argument, to the Action
 * given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Enums;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public class CreateInsertObjectDialogMessage : BrowsingDialogMessagesBase
    {
        public string OKButtonCaption { get; set; } = Constants.INSERT_DOSSIER_BUTTON_CAPTION;

        public bool ShouldValidateEnvironments { get; set; } = true;

        /// <summary>
        /// A null selection is refused. Any other selection passes only if every object can be
        /// inserted into a live dossier, so an empty selection passes, because All is true on an
        /// empty sequence.
        /// </summary>
        private Predicate<IEnumerable<IWorkstationObject>> _canBeInsertedPredicate = (iwsObjects) =>
        {
            if (iwsObjects == null)
            {
                return false;
            }

            return iwsObjects.All(obj => obj.CanBeInsertedToLiveDossier());
        };

        public Predicate<IEnumerable<IWorkstationObject>> CanBeInsertedPredicate
        {
            get { return _canBeInsertedPredicate; }
            set { _canBeInsertedPredicate = value; }
        }

        public string BottomPanelText { get; set; }

        public SmartFolder DefaultSmartFolder { get; set; } = SmartFolder.Folder;

        public bool IsModal { get; set; } = true;

        public FileDialogType FileDialogType { get; set; }

        public CreateInsertObjectDialogMessage(string ownerWindowId,
                                               List<IWorkstationEnvironment> environments,
                                               IWorkstationObject originalObject,
                                               Action<IEnumerable<IWorkstationObject>> callback)
                                               : base(ownerWindowId,
                                                      environments,
                                                      callback)
        {
            OriginalObject = originalObject;
        }

        public IWorkstationObject OriginalObject { get; set; }

        public void InitializeViewModelProperties(IInsertDialogViewModel viewModel)
        {
            viewModel.CustomizeButtonCaption = OKButtonCaption;
            viewModel.CustomBottomPanelText = BottomPanelText;
            // The lambda reads CanBeInsertedPredicate each time it is evaluated, so replacing the
            // predicate after initialization still takes effect. A null predicate disables OK.
            viewModel.OKButtonEnablerFunc =
                (p, o) =>
                {
                    return CanBeInsertedPredicate?.Invoke(o) ?? false;
                };
            viewModel.CanBeDisplayedPredicate = CanBeDisplayedPredicate;
            viewModel.IsSmartModeVisible = true;
            viewModel.CanSaveToLocal = false;
            // Inserting from a local file is allowed only when there is no original object or the
            // original is a local file, and the dialog is not selecting a dataset. In every other
            // case the view model's value is left as it was.
            if (OriginalObject == null || OriginalObject is ILocalFileInfo)
            {
                if (FileDialogType != FileDialogType.SelectDataset)
                {
                    viewModel.CanInsertFromLocal = true;
                }
            }
            viewModel.IsShowFileName = false;
            viewModel.IsCertifyVisible = false;
            viewModel.Title = Title;
            // Opens the dialog on the configured smart folder, which defaults to Folder.
            viewModel.DialogWindowStatus.BrowseObjectKey = DefaultSmartFolder;
            viewModel.FileDialogType = FileDialogType;
            viewModel.ShouldUpdateEnvironments = ShouldUpdateEnvironments;
        }

        public void Execute(IEnumerable<IWorkstationObject> selectedObjects)
        {
            // Wraps the selection in an array so that DynamicInvoke passes it as the one parameter
            // of the callback.
            base.Execute(new object[] { selectedObjects });
        }

    }
}
