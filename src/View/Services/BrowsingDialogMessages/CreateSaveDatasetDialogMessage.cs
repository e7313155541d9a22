/*
 * Message for a dialog that saves a new dataset. InitializeViewModelProperties sets fixed options
 * on the view model: no local save, no smart mode, no certify, file name shown, overwrite prompt
 * on. It also shows only containers, datasets and cubes. Execute passes the chosen container and
 * name to the two-argument callback.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public class CreateSaveDatasetDialogMessage : CreateSaveDialogMessageBase
    {
        public CreateSaveDatasetDialogMessage(string ownerWindowId,
                                               List<IWorkstationEnvironment> environments,
                                               RestProject project,
                                               Action<IWorkstationContainer, string> callback) : base(ownerWindowId,
                                                                                                        environments,
                                                                                                        callback)
        {
            // Starts with the default new-dataset name; a caller can change FileName before the
            // dialog is set up.
            FileName = Constants.NEWDATASET_DEFAULT_NAME;
            Project = project;
        }

        public RestProject Project { get; set; }

        public override void InitializeViewModelProperties(ISaveDialogViewModel viewModel)
        {
            viewModel.FileName = FileName;
            viewModel.CanSaveToLocal = false;
            viewModel.IsSmartModeVisible = false;
            viewModel.IsShowFileName = true;
            viewModel.IsCertifyVisible = false;
            viewModel.Title = Title;
            viewModel.OverwritePrompt = true;
            viewModel.OriginalClientObjectType = ClientObjectType.Dataset;
            // Any container stays visible so the user can navigate. Among other objects, only
            // datasets and cubes are listed.
            viewModel.CanBeDisplayedPredicate = iwsObject =>
            {
                return iwsObject is IRestContainer
                   || (iwsObject.WorkstationObjectType == ClientObjectType.Dataset ||
                       iwsObject.WorkstationObjectType == ClientObjectType.Cube);
            };

            viewModel.ShouldUpdateEnvironments = ShouldUpdateEnvironments;
        }

        public void Execute(IWorkstationContainer parentContainer, string fileName)
        {
            // Two arguments, in the order of the Action<IWorkstationContainer, string> given to
            // the constructor.
            base.Execute(new object[] { parentContainer, fileName });
        }
    }
}
