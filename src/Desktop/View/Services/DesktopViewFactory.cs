/*
 * Creates desktop windows for view interfaces. The constructor fills a fixed table that maps each
 * of five interface types to a window constructor. CreateView<T> looks up T in that table and
 * builds a new window on every call. Any type not in the table is passed on to a
 * WorkstationViewFactory.
 */
using System;
using System.Collections.Generic;
using Workstation.Desktop.View.PropertiesWindows;
using Workstation.View;
using Workstation.View.Interfaces;
using Workstation.View.Services;

namespace Workstation.Desktop.View.Services
{
	public class DesktopViewFactory : IViewFactory
	{
		/// <summary>
		/// Keyed by view interface type; each entry builds a fresh window, so no window instance is
		/// reused between calls.
		/// </summary>
		private readonly Dictionary<Type, Func<WorkStationWindowBase>> _registeredViews;

		private IViewFactory _defaultFactory;

		public DesktopViewFactory()
		{
			_defaultFactory = new WorkstationViewFactory();
			_registeredViews = new Dictionary<Type, Func<WorkStationWindowBase>>
			{
				{ typeof(IAboutWindow), () => new AboutWindow()},
				{ typeof (IMainWindow), () => new MainWindow() },
				{ typeof (IObjectPropertiesWindow), () => new ObjectPropertiesWindow() },
				{ typeof (IProjectPropertiesWindow), () => new ProjectPropertiesWindow() },
				{ typeof (IEnvironmentPropertiesWindow), () => new EnvironmentPropertiesWindow() }
			};
		}
		public WorkStationWindowBase CreateView<T>()
		{
			var type = typeof(T);
			if (_registeredViews.ContainsKey(type))
			{
				return _registeredViews[type]();
			}

			// Fallback for any T other than the five registered interfaces.
			return _defaultFactory.CreateView<T>();
		}
	}
}
