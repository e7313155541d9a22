using System.Windows.Controls;
using System.Windows.Interop;
using Workstation_Integration;

namespace Workstation.ViewModel.Services.Menu.Interfaces
{
    /// <summary>
    /// Interface of MenuDataItem which is Mojito menu wrapper.
    /// </summary>
    public interface IDossierMenuDataItem: IMenuDataItem
    {
        /// <summary>
        /// The dashboard menu wrapped by this item.
        /// </summary>
        IDesktopMenu DossierMenu { get; set; }

        bool CommandCanExecute { get; set; }
    }
}
