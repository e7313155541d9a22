/*
 * Message that opens the main window with an optional environment table and initial status,
 * identified by the id from WindowMessageBase.
 */
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.ViewModel.Classes;

namespace Workstation.View.Services
{
    public class CreateMainWindowMessage : WindowMessageBase
    {
        public IReadOnlyDictionary<string, IWorkstationEnvironment> AvailableEnvironments { get; private set; }
        public MainViewModelStatus InitialStatus { get; set; }

        public CreateMainWindowMessage(IReadOnlyDictionary<string, IWorkstationEnvironment> Environments = null) : base()
        {
            // The table may be null, and callers cannot replace it after construction.
            AvailableEnvironments = Environments;
        }
    }
}
