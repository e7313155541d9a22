/*
 * Gives the page its localized message bundle. The page can ask for it through GetMessageBundle,
 * and it is also assigned to window.messageBundle each time a frame starts loading. If injection
 * fails, an error popup is shown for the bridge's window.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model.Extensions;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class MessageBundleHandler : WebBrowserHandlerBase, IMessageBundleHandler
    {
        private readonly ILocalizedConstantsService _localizedConstantsService;
        private readonly IMessenger _messenger;

        public MessageBundleHandler(ILocalizedConstantsService localizedConstantsService, IMessenger messenger)
        {
            _localizedConstantsService = localizedConstantsService;
            _messenger = messenger;
        }

        public override string HandlerRegisterName => "messageBundleHandler";

        public string GetMessageBundle()
        {
            return _localizedConstantsService.GetMessageBundle();
        }

        /// <summary>
        /// This override is async void, so nothing outside can observe its exceptions. They are
        /// caught here and shown to the user instead.
        /// </summary>
        public override async void OnFrameLoadStart()
        {
            try
            {
                await ReplaceMessageBundle();
            }
            catch (System.Exception exception)
            {
                MessageBoxHelpers.PopupErrorMessage(exception, _localizedConstantsService.LoadMessageBundleFailed, WebBrowserBridge.WindowId, _messenger);
            }
        }

        private async Task ReplaceMessageBundle()
        {
            var messageBundleString = GetMessageBundle();
            // The result is discarded. Parsing only checks that the bundle is valid JSON, because
            // the text is placed into script source as a literal below. Invalid JSON throws here,
            // and OnFrameLoadStart catches it.
            JsonConvert.DeserializeObject(messageBundleString);

            var scriptText = string.Format("window.messageBundle={0}", messageBundleString);
            // The bundle is inserted as an object literal, for example
            // window.messageBundle={"key":"text"}.
            await WebBrowserBridge?.EvaluateScriptInMainFrameAsync<object>(scriptText);
        }
    }
}
