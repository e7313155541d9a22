/*
 * Wires a cover-page editor view model into a browser bridge by creating two handlers and
 * registering each with this bridge, after the injected messenger has been set on it.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain;
using Workstation.Model.Infrastructures;
using Workstation.Model.DTO;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.WebHandlers;


namespace Workstation.ViewModel.WebBrowserBridges
{
    public class CoverPageWindowBridge : WebBrowserBridgeBase
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        public CoverPageWindowBridge(CoverPageViewModel editorViewModel, IMessenger messenger, ILocalizedConstantsService localizationService)
        {
            MessengerInstance = messenger;
            _localizedConstantsService = localizationService;

            // The message-bundle handler gets the same localization service and messenger that the
            // bridge received.
            var messageBundleHanlder = new MessageBundleHandler(_localizedConstantsService, messenger);
            messageBundleHanlder.RegisterToBridge(this);

            var coverPageWindowHandler = new CoverPageWindowHandler(editorViewModel);
            coverPageWindowHandler.RegisterToBridge(this);

        }
    }

}
