/*
 * Names the desktop plugin configuration file and the folder that holds plugins.
 */
using Workstation.ViewModel.Interfaces;

namespace Workstation.Desktop.ViewModel.ConstantData
{
	public class DesktopPluginConfig : IPluginConfiguration
	{
		public string ConfigFile => "desktop.json";

		public string RootFolder => "Plugins";
	}
}
