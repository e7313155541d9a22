/*
 * Exposes the row-level filter editor's operations to the page as "rowLevelFilterEditorHandler".
 * Each call is forwarded to the IRowLevelFilterEditorServiceProvider given at construction. Only
 * the attribute element search is asynchronous, and it reports through success and failure
 * callbacks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Workstation.Model.DTO.Rest.Dataset;
using Workstation.Model.Infrastructures;
using Workstation.ViewModel.Widgets;
using CefSharp;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class RowLevelFilterEditorHandler : WebBrowserHandlerBase, IRowLevelFilterEditorHandler
    {
        private IRowLevelFilterEditorServiceProvider _dataContext;

        public RowLevelFilterEditorHandler(IRowLevelFilterEditorServiceProvider dataContext)
        {
            _dataContext = dataContext;
        }

        public override string HandlerRegisterName => "rowLevelFilterEditorHandler";

        public bool CloseWindow()
        {
            return _dataContext.CloseWindow();
        }

        public string GenerateParameters()
        {
            return _dataContext.GetParameters();
        }

        public async void GetAttributeElements(IDictionary<string, dynamic> searchOptions, IJavascriptCallback successCallback, IJavascriptCallback failureCallback)
        {
            // The search options are converted before Promise is called, so an exception from this
            // conversion occurs outside Promise's handling.
            var searchOption = new FilterSearchOptionDTO(searchOptions);
            await Promise(successCallback, failureCallback, async () =>
            {
                // Whatever the provider returns is passed on unchanged as the value Promise
                // reports.
                var json = await _dataContext.SearchAttributeElements(searchOption);
                return json;
            });            
        }

        public bool SaveChanges(string expressionJson)
        {
            return _dataContext.SaveChanges(expressionJson);
        }

        public bool ShowHelpPage(string topic)
        {
            return _dataContext.ShowHelpPage(topic);
        }
    }
}
