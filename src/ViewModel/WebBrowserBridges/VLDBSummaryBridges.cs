/*
 * Declares a handler and a service provider for a VLDB summary: CSV export, parameters, an edit
 * permission check, and opening an edit window, which on the provider also takes a window id.
 */
namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface IVLDBSummaryHandler
    {
        bool ExportCSVFile(string content);
        void OpenEditVLDBWindow(string selectedPropKey);
        string GenerateParameters();
        bool CanEditVLDBProperty();
    }

    public interface IVLDBSummaryServiceProvider
    {
        bool CanEditVLDBProperty { get; }

        bool ExportCSVFile(string content);

        void OpenEditWindow(string windowId, string selectedPropKey);

        string GenerateParameters();
    }
}
