/*
 * Declares a handler and a service provider for a row-level filter editor. The handler takes raw
 * search options and answers through CefSharp JavaScript callbacks, while the provider takes a
 * typed FilterSearchOptionDTO and returns a Task<string>.
 */
using CefSharp;
using System.Collections.Generic;
using System.Threading.Tasks;
using Workstation.Model.DTO.Rest.Dataset;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface IRowLevelFilterEditorHandler
    {
        bool SaveChanges(string expressionJson);
        bool CloseWindow();
        string GenerateParameters();
        void GetAttributeElements(IDictionary<string, object> searchOptions, IJavascriptCallback successCallback, IJavascriptCallback failureCallback);
        bool ShowHelpPage(string topic);
    }

    public interface IRowLevelFilterEditorServiceProvider
    {
        bool CloseWindow();

        bool SaveChanges(string expressionJson);

        string GetParameters();

        Task<string> SearchAttributeElements(FilterSearchOptionDTO searchOption);

        bool ShowHelpPage(string topic);
    }
}
