/*
 * Message for a dialog that saves a dossier. The settings are copied onto the view model by
 * InitializeViewModelProperties, and the result is passed to a four-argument callback. Execute
 * packs container, name, certified flag and prompt option, in that order, and the base invokes the
 * wrapped delegate. Unlike the generic save message, this one fixes the object type to Dossier,
 * lists only containers and dossiers, and shows the certify option disabled. It enables OK only
 * when the container allows creating a dossier in it.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.ViewModel;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public class CreateSaveDossierDialogMessage : CreateSaveDialogMessageBase
    {
        private IWorkstationObject _originalObject;

        public CreateSaveDossierDialogMessage(string ownerWindowId,
                                               List<IWorkstationEnvironment> environments,
                                               Action<IWorkstationContainer, string, bool, PromptOption> callBack, string filename = null, Action cancelCallback = null) :
            base(ownerWindowId, environments, callBack)
        {
            // The base has already rejected a null callBack. A typed wrapper replaces the stored
            // delegate and forwards the four values by DynamicInvoke.
            _callback = (Action<IWorkstationContainer,string,bool,PromptOption>)
                ((container, name, certified, promptOption) =>
                {
                    callBack?.DynamicInvoke(container, name, certified, promptOption);
                });
            // Only null falls back to the default dossier name; an empty string is kept as given.
            FileName = filename ?? Constants.NEWDOSSIER_DEFAULT_NAME;
            if (cancelCallback != null)
            {
                CancelCallback = cancelCallback;
            }
        }

        public override void InitializeViewModelProperties(ISaveDialogViewModel viewModel)
        {
            viewModel.FileName = FileName;
            viewModel.CanSaveToLocal = CanSaveToLocal;
            viewModel.IsLiveDossierModified = IsLiveDossierModified;
            viewModel.IsSmartModeVisible = false;
            viewModel.IsShowFileName = true;
            // Certify is shown but always disabled here, whatever the caller sets.
            viewModel.IsCertifyVisible = true;
            viewModel.IsCertifyEnabled = false;
            viewModel.Title = Title;
            viewModel.OverwritePrompt = true;
            viewModel.OriginalClientObjectType = ClientObjectType.Dossier;
            viewModel.CanBeDisplayedPredicate = iwsObject =>
            {
                return iwsObject is IRestContainer
                   || iwsObject.WorkstationObjectType == ClientObjectType.Dossier;
            };
            viewModel.ShouldUpdateEnvironments = ShouldUpdateEnvironments;
            // OK requires a non-null container that allows CreateNewDossierInFolder; the selection
            // is ignored.
            viewModel.OKButtonEnablerFunc =
                (p, o) => p?.CanPerformAction(PermissibleActions.CreateNewDossierInFolder) ?? false;
            viewModel.IsPromptOptionVisible = ShouldShowPromptOptions;
            viewModel.CustomizeButtonCaption = CustomizeButtonCaption;
        }

        public IWorkstationObject OriginalObject
        {
            get => _originalObject;
            set => _originalObject = value;
        }
        
        public bool CanSaveToLocal { get; set; } = true;
        public bool ShouldShowPromptOptions { get; set; }
        public bool IsLiveDossierModified { get; set; }
        public string CustomizeButtonCaption { get; set; }

        public void Execute(IWorkstationContainer parentContainer, string fileName, bool isCertified, 
            PromptOption promptOption = PromptOption.ShowPromptAndDiscardCurrentAnswers)
        {
            // The array order must match the callback's parameters, or DynamicInvoke throws.
            base.Execute(new object[] { parentContainer, fileName, isCertified, promptOption});
        }

    }
}
