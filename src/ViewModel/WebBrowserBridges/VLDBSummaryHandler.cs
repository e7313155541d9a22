/*
 * Bridge object that the web page calls by the register name "vldbSummaryHandler". Each call is
 * forwarded to the service provider given at construction.
 */
namespace Workstation.ViewModel.WebBrowserBridges
{
    using Model.Infrastructures;


    public class VLDBSummaryHandler : WebBrowserHandlerBase, IVLDBSummaryHandler
    {
        private readonly string _windowId;

        private IVLDBSummaryServiceProvider _dataContext;

        public override string HandlerRegisterName => "vldbSummaryHandler";

        public VLDBSummaryHandler(IVLDBSummaryServiceProvider dataContext, string windowId)
        {
            this._dataContext = dataContext;
            // The window id is kept so that edit windows opened from this page are tied to it.
            this._windowId = windowId;
        }

        public bool ExportCSVFile(string content)
        {
            return this._dataContext.ExportCSVFile(content);
        }

        public void OpenEditVLDBWindow(string selectedPropKey)
        {
            // Passes the stored window id along with the property key chosen in the page.
            this._dataContext.OpenEditWindow(this._windowId, selectedPropKey);
        }

        public string GenerateParameters()
        {
            return this._dataContext.GenerateParameters();
        }

        public bool CanEditVLDBProperty()
        {
            return this._dataContext.CanEditVLDBProperty;
        }
    }
}
