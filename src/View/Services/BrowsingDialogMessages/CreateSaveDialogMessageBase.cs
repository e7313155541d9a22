/*
 * Shared base for save-dialog messages. It holds the file name and gives subclasses a hook to set
 * up an ISaveDialogViewModel.
 */
using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel;

namespace Workstation.View.Services.BrowsingDialogMessages
{
    public abstract class CreateSaveDialogMessageBase : BrowsingDialogMessagesBase
    {
        /// <summary>
        /// Starts empty; the setter stores whatever it is given, including null.
        /// </summary>
        private string _fileName = string.Empty;

        public CreateSaveDialogMessageBase(string ownerWindowId, List<IWorkstationEnvironment> environments, Delegate callback)
            : base(ownerWindowId, environments, callback)
        {

        }

        /// <summary>
        /// Does nothing by default; each subclass overrides it to copy its own settings.
        /// </summary>
        public virtual void InitializeViewModelProperties(ISaveDialogViewModel viewModel)
        {
            
        }

        public string FileName
        {
            get=>_fileName;
            set
            {
                _fileName = value;
            }
        }
    }
}
