using System;
using System.Collections.Generic;
using Workstation.Model.Domain;
using Workstation.Model.DTO.Plugin;
using Workstation.Model.Domain.RestServer;
using System.Windows;
using Workstation.Utils.WebHandlers;
using Workstation.Utils.Extensions;
using Workstation.Utils;

namespace Workstation.View.Services
{

    /// <summary>
    /// The message to create plugin window(Addtional module) in the owner window
    /// </summary>
    public class CreatePluginBrowserWindowMessage : WindowMessageCallBackBase
    {
        /// <summary>
        /// Backing field so the setter can rewrite relative addresses; stays null when a plugin-id
        /// constructor is used.
        /// </summary>
        Uri _addressToOpen = null;

        /// <summary>
        /// Title of the plugin url page
        /// </summary>
        public string BrowserTitle { get; set; } = string.Empty;

        /// <summary>
        /// Scripts to load in the plugin page
        /// </summary>
        public List<string> ScriptsToLoad { get; set; } = new List<string>();

        /// <summary>
        /// Window Info of the plugin window
        /// </summary>
        public string WindowInfoKey { get; set; } = string.Empty;

        /// <summary>
        /// Allow/not allow resize, the event window is set
        /// If not set will force auto size and not allow resize when resize for UI build without 1280~1920 , this related IE instance and WPF brower component prbolem
        /// </summary>
        public bool AllowResize { get; set; } = true;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pluginId">Id of the plugin loaded in the plugin brower</param>
        /// <param name="windowInfo">windowInfo info other than default window settings</param>
        public CreatePluginBrowserWindowMessage(string pluginId, PluginWindowConfigurationDTO windowInfo = null)
        {
            this.PluginId = pluginId;
            SetWindowProperties(windowInfo);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pluginId">Id of the plugin</param>
        /// <param name="callBack">Callback action</param>
        public CreatePluginBrowserWindowMessage(string pluginId, Action<IWorkstationObject> callBack)
            : base(callBack)
        {
            // Window settings are not applied here, so size, modality and menus keep their
            // defaults.
            this.PluginId = pluginId;
        }

        /// <summary>
        /// callback execute
        /// </summary>
        /// <param name="selectedObject"></param>
        public void Execute(IWorkstationObject selectedObject)
        {
            // The selected object becomes the single element of the argument array passed on to
            // the base.
            base.Execute(new object [] { selectedObject } );
        }
        private Uri AddEnvironmentDomain(Uri originalUri)
        {
            // Relative addresses resolve against the selected object's environment server URL;
            // when SelectedObject is not a RestObject or any link in the chain is null, the
            // fallback domain is used.
            Uri domainBase = new Uri(((SelectedObject as RestObject)?.Project?.EnvironmentDTO?.DossierServerURL) ?? Constants.DEFAULT_FAKE_DOMAIN);
            return ReplaceHost(domainBase, originalUri);
        }

        private Uri ReplaceHost(Uri domainBase, Uri originalUri)
        {
            // IsAbsoluteUri must be tested first, because reading Scheme on a relative Uri throws.
            if (originalUri.IsAbsoluteUri && originalUri.Scheme == LocalSchemeHandlerFactory.SchemeName)
            {
                // Local-scheme paths move under /local/Plugins on the domain, e.g. path
                // /a/b.js?v=1 becomes {domain}/local/Plugins/a/b.js?v=1; the local host and any
                // fragment are dropped.
                return new Uri(domainBase, string.Format("/local/Plugins{0}", originalUri.PathAndQuery));
            }
            else
            {
                return new Uri(domainBase, originalUri);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="addressToOpen"></param>
        public CreatePluginBrowserWindowMessage(Uri addressToOpen)
        {
            // Checked before assignment because the setter dereferences the value.
            addressToOpen.EnsureObjectNotNull(nameof(addressToOpen));
            // SelectedObject is still null here, so a relative address resolves against the
            // fallback domain.
            this.AddressToOpen = addressToOpen;
        }

        /// <summary>
        /// AddressToOpen
        /// </summary>
        public Uri AddressToOpen
        {
            get
            {
                return _addressToOpen;
            }
            set
            {
                if(value.IsAbsoluteUri)
                {
                    _addressToOpen = value;
                }
                else
                {
                    _addressToOpen = AddEnvironmentDomain(value);
                }
            }
        }

        /// <summary>
        /// Selected object
        /// </summary>
        public IWorkstationObject SelectedObject { get; set; }

        /// <summary>
        /// WindowMinWidth
        /// </summary>
        public double WindowMinWidth { get; set; }

        /// <summary>
        /// WindowMinHeight
        /// </summary>
        public double WindowMinHeight { get; set; }

        /// <summary>
        /// InitialWidth
        /// </summary>
        public double InitialWidth { get; set; }

        /// <summary>
        /// InitialHeight
        /// </summary>
        public double InitialHeight { get; set; }

        /// <summary>
        /// Id of the plugin
        /// </summary>
        public string PluginId { get; private set; }

        /// <summary>
        /// Parent window id
        /// </summary>
        public string ParentWindowId { get; set; }

        /// <summary>
        /// Whether hide plugin's menus when load
        /// </summary>
        public bool HideMenus { get; set; }

        /// <summary>
        /// Whether browser window open in show dialog model
        /// </summary>
        public bool IsShowModal { get; set; }

        /// <summary>
        /// Set window parameters
        /// </summary>
        /// <param name="windowInfo"></param>
        private void SetWindowProperties(PluginWindowConfigurationDTO windowInfo)
        {
            if (windowInfo != null)
            {
                IsShowModal = windowInfo.IsModal;
                HideMenus = !windowInfo.ShowMenus;
                PluginWindowSizeDTO size = windowInfo.Size;
                if (size != null)
                {
                    WindowMinHeight = size.MinimumHeight;
                    WindowMinWidth = size.MinimumWidth;
                    // Capped to the work area before scaling, e.g. work area 1600, initial 1920
                    // and ratio 0.8 give 1280.
                    InitialWidth = Math.Min(SystemParameters.WorkArea.Width, size.InitialWidth) * size.SizeRatio;
                    InitialHeight = Math.Min(SystemParameters.WorkArea.Height, size.InitialHeight) * size.SizeRatio;
                    // Key and resize flag change only when a size is given; otherwise they keep an
                    // empty string and true.
                    WindowInfoKey = windowInfo.Key;
                    AllowResize = size.AllowResize;
                }
            }
        }
    }
}
