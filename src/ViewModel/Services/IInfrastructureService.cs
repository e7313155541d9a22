using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Services;

namespace Workstation.ViewModel.Services
{
    /// <summary>
    /// Interface describes a set of base infrastructure service components and allows to wire them up as aggregate - instead of passing all service components into the class by separate objects
    /// </summary>
    public interface IInfrastructureService
    {
        /// <summary>
        /// Workstation Settings Object
        /// </summary>
        ISettings Settings { get; }

        /// <summary>
        /// Event messenger 
        /// </summary>
        IMessenger Messenger { get; }
        
        /// <summary>
        /// Resolve Services service
        /// </summary>
        IWorkstationServiceLocator ServiceLocator { get; }

        /// <summary>
        /// Gets the localized constants service.
        /// </summary>
        ILocalizedConstantsService LocalizedConstantsService { get; }
        /// <summary>
        /// Locale service shared through the aggregate.
        /// </summary>
        IGlobalizationService GlobalizationService { get; }
        /// <summary>
        /// Opens links in the system browser.
        /// </summary>
        IOpenExternalWebBrowserService OpenExternalWebBrowserService { get; }
        /// <summary>
        /// Opens links in the in-app browser.
        /// </summary>
        IOpenWebBrowserService OpenInternalWebBrowserService { get; }

        /// <summary>
        /// Flag to keep track if this is Developer Mode
        /// </summary>
        bool IsDeveloperMode { get; }
    }
}
