/*
 * Supplies the fixed application display name and client application type; both properties return
 * constants on every read.
 */
using Workstation.ViewModel.Interfaces;

namespace Workstation.ViewModel.ConstantData
{
    public class ApplicationData : IApplicationData
    {
        public string Name => "CallaVia Workstation";

        public Model.Enums.ClientApplicationType ApplicationType => Model.Enums.ClientApplicationType.DSSApplicationWorkstation;
    }
}
