/*
 * Message for a general save dialog. It carries the settings that InitializeViewModelProperties
 * copies onto an ISaveDialogViewModel, and it reports the result through a five-argument callback.
 * Execute packs container, name, certified flag, prompt option and overwrite flag into an array,
 * in that order, and the base invokes the stored delegate with it. The same class also implements
 * ISaveDialogViewModel, but saving to a local file throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.ViewModel;
using Workstation.ViewModel.Classes;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public class CreateGenericSaveDialogMessage : CreateSaveDialogMessageBase, ISaveDialogViewModel
    {
        private IWorkstationObject _originalObject;

        public CreateGenericSaveDialogMessage(string ownerWindowId, List<IWorkstationEnvironment> environments,
            Action<IWorkstationContainer, string, bool, PromptOption, bool> callBack, string filename = null, Action cancelCallback = null) :
            base(ownerWindowId, environments, callBack)
        {
            // The base has already rejected a null callBack. The delegate is then replaced with a
            // typed wrapper that forwards the five values to callBack by DynamicInvoke.
            _callback = (Action<IWorkstationContainer,string,bool,PromptOption,bool>)
                ((container, name, certified, promptOption, canOverwrite) =>
            {
                callBack?.DynamicInvoke(container, name, certified, promptOption, canOverwrite);
            });
            // A missing file name becomes an empty string, not a default name.
            FileName = filename ?? string.Empty;
            // A null cancelCallback leaves any CancelCallback already on the message untouched.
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
            viewModel.IsSmartModeVisible = IsSmartModeVisible;
            viewModel.IsShowFileName = IsShowFileName;
            viewModel.IsCertifyVisible = IsCertifyVisible;
            viewModel.IsCertifyEnabled = IsCertifyEnabled;
            viewModel.Title = Title;
            viewModel.OverwritePrompt = OverwritePrompt;
            viewModel.OriginalClientObjectType = OriginalClientObjectType;
            viewModel.CanBeDisplayedPredicate = CanBeDisplayedPredicate;
            viewModel.ShouldUpdateEnvironments = ShouldUpdateEnvironments;
            viewModel.OKButtonEnablerFunc = OKButtonEnablerFunc;
            // The view model's IsPromptOptionVisible takes ShouldShowPromptOptions, not this
            // class's own IsPromptOptionVisible. CanInsertFromLocal and OriginalObject are not
            // copied here.
            viewModel.IsPromptOptionVisible = ShouldShowPromptOptions;
            viewModel.CustomizeButtonCaption = CustomizeButtonCaption;
            viewModel.CustomBottomPanelText = CustomBottomPanelText;
        }

        public IWorkstationObject OriginalObject
        {
            get => _originalObject;
            set => _originalObject = value;
        }

        public bool CanSaveToLocal { get; set; } = true;
        public bool IsShowFileName { get; set; } = true;
        public bool IsPromptOptionVisible { get; set; }
        public bool OverwritePrompt { get; set; } = true;
        public string CustomBottomPanelText { get; set; }
        public bool ShouldShowPromptOptions { get; set; }
        public bool IsLiveDossierModified { get; set; }
        public string CustomizeButtonCaption { get; set; }
        public bool CanInsertFromLocal { get; set; }
        public bool IsCertifyVisible { get; set; }
        public bool IsCertifyEnabled { get; set; }
        public bool IsSmartModeVisible { get; set; }
        public ClientObjectType OriginalClientObjectType { get; set; }

        /// <summary>
        /// By default OK is enabled only when the chosen container exists and allows SaveAs; the
        /// selected objects are ignored. A null container gives false.
        /// </summary>
        public Func<IWorkstationContainer, IEnumerable<IWorkstationObject>, bool> OKButtonEnablerFunc { get; set; } =
          (p, o) =>
          {
              return p?.CanPerformAction(PermissibleActions.SaveAs) ?? false;
          };

        public void Execute(IWorkstationContainer parentContainer, string fileName, bool isCertified,
            PromptOption promptOption = PromptOption.ShowPromptAndDiscardCurrentAnswers, bool canOverwrite= false)
        {
            // The order of the array must match the callback's parameter order, or DynamicInvoke
            // throws.
            base.Execute(new object[] { parentContainer, fileName, isCertified, promptOption, canOverwrite });
        }

        public void SaveToLocalCallback(Uri localFileUri)
        {
            throw new NotSupportedException();
        }
    }
}
