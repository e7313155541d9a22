/*
 * Hosts the row-level filter editor page. The constructor registers two handlers: a message bundle
 * handler and an editor handler backed by the given view model. After each frame finishes loading,
 * the JavaScript utilities are loaded first, then jsUtils.loader fetches the embedded editor
 * script. Any failure is shown as a localized error popup for the window.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Widgets;
using System;
using CefSharp;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Services;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class RowLevelFilterEditorBridge : WebBrowserBridgeBase
    {
        private readonly string _windowId;
        private readonly ILocalizedConstantsService _localizedConstantsService;

        public RowLevelFilterEditorBridge(RowLevelFilterEditorViewModel editorViewModel, string windowId, IMessenger messenger, ILocalizedConstantsService localizationService)
        {
            _windowId = windowId;
            // The messenger is set before the handlers are registered and is shared with the
            // message bundle handler.
            MessengerInstance = messenger;
            _localizedConstantsService = localizationService;

            var messageBundleBridge = new MessageBundleHandler(_localizedConstantsService, messenger);             
            messageBundleBridge.RegisterToBridge(this);

            var rowLevelFilterEditorHandler = new RowLevelFilterEditorHandler(editorViewModel);
            rowLevelFilterEditorHandler.RegisterToBridge(this);
        }

        protected override async void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // The base handling runs before the scripts are loaded.
            base.OnFrameLoadEnd(sender, e);            
            try
            {
                // This must finish first, because the next script calls jsUtils.loader.
                await this.LoadJSUtils();

                var scriptName = "embedded://Assets/Embedded/JavaScript/RowLevelFilterEditor.js";
                // The second argument is the script URL that CefSharp attaches to the evaluated
                // code.
                await e.Browser.MainFrame.EvaluateScriptAsync(string.Format("jsUtils.loader.script('{0}') ", scriptName), "about:blank");
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, _localizedConstantsService.LoadRowLevelFilterPageFailed, _windowId, MessengerInstance);
            }
        }
    }
}
