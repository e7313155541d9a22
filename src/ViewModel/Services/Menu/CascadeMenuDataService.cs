/*
 * Builds cascading menu trees from workstation containers. The environment service's result is
 * narrowed to connected REST environments, and each one becomes a top-level menu item. CreateMenu
 * then recurses into child containers down to a given cascade depth. Items at the depth limit, or
 * without children, carry the supplied command. Non-container children become leaf items with that
 * command and the object in Tag. IsEnvironmentCascadeMenusAvailable applies the same filter, so
 * callers can check before building.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Workstation.Model.Domain;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Utils;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Services.Menu.Interfaces;

namespace Workstation.ViewModel.Services.Menu
{
	public class CascadeMenuDataService : ICascadeMenuDataService
	{
		private readonly IEnvironmentService _environmentService;

		public CascadeMenuDataService(IEnvironmentService envService)
		{
			_environmentService = envService;
		}

		public async Task<List<MenuDataItem>> GetEnvironmentCascadeMenus(ICommand childMenuCommand)
		{
			IReadOnlyDictionary<string, IWorkstationEnvironment> environments = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
			// Only connected RestEnvironment entries pass this filter, and the cast is applied
			// lazily as GetContainerMenus enumerates the result.
			IEnumerable<IWorkstationContainer> connectedEnvironments = environments.Values.Where(e => e is RestEnvironment && e.Status == ConnectionStatus.Connected).Cast<IWorkstationContainer>();
			return GetContainerMenus(connectedEnvironments, childMenuCommand);
		}

		/// <summary>
		/// A null containers argument yields an empty list rather than an exception. With the
		/// default depth of 1, each container is expanded one level and its child containers become
		/// clickable leaves.
		/// </summary>
		public List<MenuDataItem> GetContainerMenus(IEnumerable<IWorkstationContainer> containers, ICommand childMenuCommand, ushort cascadeLevel = 1)
		{
			List<MenuDataItem> menus = new List<MenuDataItem>();
			if (containers != null)
				containers.ForEach(container => { menus.Add(CreateMenu(container, childMenuCommand, cascadeLevel)); });
			return menus;
		}

		private MenuDataItem CreateMenu(IWorkstationContainer container, ICommand childMenuCommand, ushort cascadeLevel)
		{
			MenuDataItem containerMenu = new MenuDataItem(MenuItems.Project, container.Name, null,
				Visibility.Visible, string.Empty, true, false, false, null, null, MenuIcon.Unset, container);
			// Example with cascadeLevel 1: the container takes the else branch, and its child
			// containers are built with level 0, so they get the command instead of children.
			// Because level 0 is caught here, the ushort subtraction below never wraps.
			if (cascadeLevel == 0 || container.Children == null)
				containerMenu.Command = childMenuCommand;
			else
			{
				container?.ChildrenContainers?.ForEach(c =>
				{
					var childMenu = CreateMenu(c, childMenuCommand, (ushort) (cascadeLevel - 1));
					containerMenu.Children.Add(childMenu);
				});

				// Child containers were already added above, so they are excluded here to avoid
				// adding them twice; the remaining objects always become leaves.
				container?.Children?.Where(c => !(c is IWorkstationContainer))
					.ForEach(c =>
					{
						var childMenu = CreateMenu(c, childMenuCommand);
						containerMenu.Children.Add(childMenu);
					});
			}
			return containerMenu;
		}

		private MenuDataItem CreateMenu(IWorkstationObject workstationObject, ICommand childMenuCommand)
		{
			return new MenuDataItem(MenuItems.NotSet, workstationObject.Name, childMenuCommand,
				Visibility.Visible, string.Empty, true, false, false, null, null, MenuIcon.Unset)
			{
				Tag = workstationObject
			};
		}

		public async Task<bool> IsEnvironmentCascadeMenusAvailable()
		{
			IReadOnlyDictionary<string, IWorkstationEnvironment> environments = await _environmentService.GetEnvironments(ConnectionStatus.Disconnected);
			return environments.Values.Any(e => e is RestEnvironment && e.Status == ConnectionStatus.Connected);
		}
	}
}
