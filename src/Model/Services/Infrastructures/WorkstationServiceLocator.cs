/*
 * Passes generic instance lookups, with or without a key, straight to the CommonServiceLocator
 * IServiceLocator given at construction, behind the application's own locator interface.
 */
using CommonServiceLocator;

namespace Workstation.Model.Services.Infrastructures
{
    public class WorkstationServiceLocator : IWorkstationServiceLocator
    {
        private IServiceLocator _serviceLocator;

        public WorkstationServiceLocator(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;
        }

        public TService GetInstance<TService>()
        {
            return _serviceLocator.GetInstance<TService>();
        }

        public TService GetInstance<TService>(string key)
        {
            return _serviceLocator.GetInstance<TService>(key);
        }
    }
}
