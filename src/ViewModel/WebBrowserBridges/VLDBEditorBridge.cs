/*
 * Hosts the VLDB editor page. The constructor registers one handler that wraps the editor view
 * model. After each frame load, the JavaScript utilities are loaded, then the embedded
 * VLDBEditor.js is loaded through jsUtils.loader. A failure shows an error popup for the window.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Widgets;
using CefSharp;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Utils;
using System;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class VLDBEditorBridge : WebBrowserBridgeBase
    {
        private readonly string _windowId;

        public VLDBEditorBridge(VLDBEditorViewModel editorViewModel, string windowId, IMessenger messenger)
        {
            _windowId = windowId;
            MessengerInstance = messenger;            

            var vLDBEditorHandler = new VLDBEditorHandler(editorViewModel);
            vLDBEditorHandler.RegisterToBridge(this);
        }

        protected override async void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // The base handling runs before the scripts are loaded.
            base.OnFrameLoadEnd(sender, e);
            try
            {
                // The utilities must be loaded first, because the loader call below depends on
                // jsUtils.
                await this.LoadJSUtils();
                var scriptName = "embedded://Assets/Embedded/JavaScript/VLDBEditor.js";
                await e.Browser.MainFrame.EvaluateScriptAsync(string.Format("jsUtils.loader.script('{0}') ", scriptName), "about:blank");
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, "On frame load end failed. TODO: put in localization", _windowId, MessengerInstance);
            }
        }
    }
}
