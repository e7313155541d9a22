/*
 * Hosts the VLDB summary page. The constructor registers a VLDBSummaryHandler with the view model
 * and window id. RegisterExecuters creates a VLDBSummaryExecuter bound to the current WebBrowser
 * and links its UpdateLookUpTable to the view model's LookUpTable changes. After each frame load,
 * the JavaScript utilities are loaded, then VLDBSummary.js.
 */
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Widgets;
using System;
using CefSharp;
using Workstation.ViewModel.Utils;
using Workstation.Model.Extensions;
using System.ComponentModel;

namespace Workstation.ViewModel.WebBrowserBridges
{
    class VLDBSummaryBridge : WebBrowserBridgeBase
    {
        private readonly string _windowId;
        private VLDBSummaryViewModel _summaryViewModel;

        public VLDBSummaryBridge(VLDBSummaryViewModel summaryViewModel, string windowId, IMessenger messenger)
        {
            _summaryViewModel = summaryViewModel;
            MessengerInstance = messenger;
            _windowId = windowId;

            var vldbSummaryHandler = new VLDBSummaryHandler(_summaryViewModel, windowId);
            vldbSummaryHandler.RegisterToBridge(this);
        }

        /// <summary>
        /// This field is replaced with a new executer each time RegisterExecuters runs.
        /// </summary>
        private VLDBSummaryExecuter _executer;
        protected override void RegisterExecuters()
        {
            _executer = new VLDBSummaryExecuter();
            // The executer uses the WebBrowser that is present when registration happens.
            _executer.WebBrowser = WebBrowser;
            PropertyChangedEventManager.RemoveHandler(_summaryViewModel, _executer.UpdateLookUpTable, "LookUpTable");
            // PropertyChangedEventManager holds the handler weakly, so the view model does not
            // keep the executer alive. The handler fires only for changes named "LookUpTable".
            PropertyChangedEventManager.AddHandler(_summaryViewModel, _executer.UpdateLookUpTable, "LookUpTable");
        }        

        protected override async void OnFrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            base.OnFrameLoadEnd(sender, e);
            try
            {
                // The utilities must be loaded before VLDBSummary.js, because its loader call uses
                // jsUtils.
                await this.LoadJSUtils();
                var scriptName = "embedded://Assets/Embedded/JavaScript/VLDBSummary.js";
                await e.Browser.MainFrame.EvaluateScriptAsync(string.Format("jsUtils.loader.script('{0}') ", scriptName), "about:blank");                
            }
            catch (Exception ex)
            {
                MessageBoxHelpers.PopupErrorMessage(ex, "On frame load end failed. TODO: put in localization", _windowId, MessengerInstance);
            }
        }
    }
}
