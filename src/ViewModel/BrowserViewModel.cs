/*
 * Holds the state a browser view binds to: the address to show, a title, a request handler, an
 * environment record and a bridge object that is created on first read. Assigning Address, Title
 * or the bridge raises a change notification.
 */
namespace Workstation.ViewModel
{
    using System;

    using CefSharp;

    using Newtonsoft.Json;

    using Workstation.Model.DTO;
    using Workstation.Model.Infrastructures;
    using Workstation.Utils;

    using Common.Logging;

    public class BrowserViewModel: WorkstationViewModelBase
    {
        private Uri _address;

        public Uri Address
        {
            get { return _address; }
            set
            {
                _address = value; 
                RaisePropertyChanged("Address");
            }
        }

        protected IWebBrowserBridge _webBrowserBridge;
        public virtual IWebBrowserBridge WebBrowserBridge
        {
            get
            {
                // A bridge created here on first read never goes through RegisterHandlers. Only an
                // assignment through the setter calls it.
                return _webBrowserBridge ?? (_webBrowserBridge = new DefaultWebBrowserBridge());
            }
            set
            {
                _webBrowserBridge = value;
                // Handlers are registered before the change is raised, so listeners see a bridge
                // that any override has already wired.
                RegisterHandlers();
                RaisePropertyChanged("WebBrowserBridge");
            }
        }

        protected virtual void RegisterHandlers()
        {
        }

        public IRequestHandler RequestHandler { get; set; }

        public EnvironmentDTO EnvironmentDto { get; internal set; }

        private string _title = string.Empty;

        public string Title
        {
            // A null assigned to Title reads back as an empty string.
            get { return _title ?? string.Empty; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
    }
}
