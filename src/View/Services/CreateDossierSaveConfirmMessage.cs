/*
 * Confirmation message for saving a dossier that records the owner window and the action type.
 * Execute passes an empty argument array, which matches the parameterless callback.
 */
using System;
using Workstation.Model.Enums;

namespace Workstation.View.Services
{
    public class CreateDossierSaveConfirmMessage : WindowMessageCallBackBase
    {
        public CreateDossierSaveConfirmMessage(string ownerWindowId, DossierActionType actionType, Action callback)
            : base(callback)
        {
            ParentWindowId = ownerWindowId;
            ActionType = actionType;
        }

        public string ParentWindowId { get; set; }

        public DossierActionType ActionType { get; set; }

        public void Execute()
        {
            Execute(new object[] { });
        }
    }
}
