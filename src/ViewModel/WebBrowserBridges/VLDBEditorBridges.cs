/*
 * Declares a handler and a service provider for a VLDB editor: closing, saving a lookup table with
 * a put-data list, generating parameters, and exposing the selected property key.
 */
namespace Workstation.ViewModel.WebBrowserBridges
{
    public interface IVLDBEditorHandler
    {
        bool CloseWindow();
        bool SaveConfiguration(string lookUpTable, string putDataList);
        string GenerateParameters();
        string GetSelectedPropertyKey();
    }

    public interface IVLDBEditorServiceProvider
    {
        string SelectedPropertyKey { get; set; }

        bool CloseWindow();

        bool SaveConfiguration(string lookUpTable, string putDataList);

        string GenerateParameters();
    }
}
