/*
 * Declares stored settings for a save dialog: a sort order, an arrange-by choice, an initialized
 * flag, and one IWorkstationContainer kept per project unique id.
 */
namespace Workstation.ViewModel.Services
{
    public interface ISaveFileDialogSetting
    {
        bool IsInitialized { get; }

        Workstation.ViewModel.Classes.SortByOrder SortBy { get; set; }

        /// <summary>
        /// Sort by options.
        /// </summary>        
        Workstation.ViewModel.Enums.ArrangeBy ArrangeBy { get; set; }

        Workstation.Model.Domain.IWorkstationContainer GetInitialDictionary(string projectUniqueId);

        void SetInitialDictionary(string projectUniqueId, Workstation.Model.Domain.IWorkstationContainer initialDictionary);
    }
}
