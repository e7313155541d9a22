/*
 * Identifies the client as the desktop application type and gives it a fixed display name.
 */
using Workstation.Model.Enums;
using Workstation.ViewModel.Interfaces;

namespace Workstation.Desktop.ViewModel.ConstantData
{	
	public class DesktopApplicationData : IApplicationData
	{
		public string Name => "CallaVia Desktop";
		public ClientApplicationType ApplicationType => ClientApplicationType.DSSApplicationDesktop;
	}
}
