/*
 * Gathers the settings, messenger, service locator, localized texts, globalization service and
 * both browser openers into one object. Each constructor argument is stored unchanged in a
 * get-only property, with no null check, so a null passed in only shows up when a caller uses that
 * property.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Services;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Aggregate of the base infrastructure services, filled by the IoC container.
    /// </summary>
    public class InfrastructureService : IInfrastructureService
    {
        public InfrastructureService(ISettings settings, IMessenger messenger, IWorkstationServiceLocator serviceLocator,
            ILocalizedConstantsService localizedConstantsService, IGlobalizationService globalizationService,
            IOpenExternalWebBrowserService openExternalWebBrowserService, IOpenWebBrowserService openInternalWebBrowserService)
        {
            Settings = settings;
            Messenger = messenger;
            ServiceLocator = serviceLocator;
            LocalizedConstantsService = localizedConstantsService;
            GlobalizationService = globalizationService;
            OpenExternalWebBrowserService = openExternalWebBrowserService;
            OpenInternalWebBrowserService = openInternalWebBrowserService;
        }

        public ISettings Settings { get; }

        public IMessenger Messenger { get; }

        public IWorkstationServiceLocator ServiceLocator { get; }

        public ILocalizedConstantsService LocalizedConstantsService { get; }

        public IGlobalizationService GlobalizationService { get; }

        public IOpenExternalWebBrowserService OpenExternalWebBrowserService { get; }

        public IOpenWebBrowserService OpenInternalWebBrowserService { get; }

        /// <summary>
        /// Reads the setting on every access rather than once, so a change to IsDeveloperMode shows
        /// at once; if no settings object was given, this throws NullReferenceException.
        /// </summary>
        public bool IsDeveloperMode => Settings.IsDeveloperMode;
    }
}
