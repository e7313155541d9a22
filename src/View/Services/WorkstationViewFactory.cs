/*
 * Creates windows from the interface type that names them, using a fixed table of constructor
 * delegates. CreateView looks up typeof(T) exactly, so T must be one of the registered interfaces
 * and not a concrete window class or a derived interface.
 */
using System;
using System.Collections.Generic;
using Workstation.View.Interfaces;
using Workstation.View.PropertiesWindows;

namespace Workstation.View.Services
{
    public class WorkstationViewFactory : IViewFactory
    {
        private readonly Dictionary<Type, Func<WorkStationWindowBase>> _registeredViews
            = new Dictionary<Type, Func<WorkStationWindowBase>>
            {
                {typeof (IAboutWindow), () => new AboutWindow()},
                {typeof (IMainWindow),  () => new MainWindow()   },
                {typeof(IObjectPropertiesWindow), () => new ObjectPropertiesWindow()},
                {typeof(IProjectPropertiesWindow), () => new ProjectPropertiesWindow() },
                {typeof(IEnvironmentPropertiesWindow), () => new EnvironmentPropertiesWindow()}
            };

        public WorkStationWindowBase CreateView<T>()
        {
            Type requestedType = typeof(T);
            // Each call invokes the delegate and so returns a new window. An unregistered type
            // throws ArgumentOutOfRangeException instead of returning null.
            if (_registeredViews.ContainsKey(requestedType))
                return _registeredViews[requestedType].Invoke();
            else
            {
                throw new ArgumentOutOfRangeException("requestedType", "The request type has not been registered");
            }
        }
    }
}
