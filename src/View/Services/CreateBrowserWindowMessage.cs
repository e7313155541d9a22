using System;
using Workstation.Model.Infrastructures;
using Workstation.Model.DTO;

namespace Workstation.View.Services
{
    /// <summary>
    /// The message to create Browser window in the owner window
    /// </summary>
    public class CreateBrowserWindowMessage : WindowMessageBase   
    {
        /// <summary>
        /// Title of the plugin url page
        /// </summary>
        public string BrowserTitle { get; set; } = string.Empty;

        /// <summary>
        /// AddressToOpen
        /// </summary>
        public Uri AddressToOpen { get; set; }

        /// <summary>
        /// EnvironmentDto
        /// </summary>
        public EnvironmentDTO EnvironmentDto { get; set; }

        /// <summary>
        /// WebBrowserBridge
        /// </summary>
        public IWebBrowserBridge WebBrowserBridge { get; set; }
    }
}
