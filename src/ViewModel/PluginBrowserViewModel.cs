/*
 * Holds the state of one plugin page shown in an embedded browser: its address, title, selected
 * object and a plugin menu. WindowId, PluginId and WindowInfoKey feed the menu view model created
 * in OnWindowIdSet, and that menu receives every selected object passed on afterwards. Initialize
 * subscribes once to main window status messages on the ParentWindowId token, and only the active
 * instance reacts to a refresh request. OnViewModelUnregistered releases the menu and that
 * subscription.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model.DTO;
using Workstation.Model.Domain;
using Workstation.Model.Infrastructures;
using Workstation.Model.Services;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Messages;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.WebBrowserBridges;
using System;
using System.Dynamic;
using Domain = Workstation.Model.Domain;
using Workstation.Model.Domain.Plugin;
using Workstation.ViewModel.MainMenu;
using System.Net.NetworkInformation;
using Common.Logging;
using Workstation.Model.Extensions;
using Workstation.ViewModel.Extensions;

namespace Workstation.ViewModel
{
    public class PluginBrowserViewModel : WorkstationViewModelBase, IWindowServiceProvider, IPluginBrowserViewModel
    {
        private readonly IWorkstationServiceLocator _serviceLocator;
        private Uri _address;
        protected IWebBrowserBridge _webBrowserBridge;
        private EnvironmentDTO _environmentDto;
        private IWorkstationObject _selectedObject;
        private string _title = string.Empty;
        private bool _isActive;
        private bool _isInitialized;
        private IPluginBrowserMenuItemViewModel _menuItemViewModel;
        private PluginSmartFolder _pluginSmartFolder;


        /// <summary>
        /// Gets Package id.
        /// </summary>
        public string PluginId { get; set; } = string.Empty;
        /// <summary>
        /// When false, MenuItemViewModel returns null even though a menu exists.
        /// </summary>
        private bool _isMenuApplicable = true;



        /// <summary>
        /// A  window info key that is hidden in CefSharp Main.aspx call
        /// </summary>
        public string WindowInfoKey { get; set; } = string.Empty;
        public PluginBrowserViewModel(IMessenger messenger, IWorkstationServiceLocator serviceLocator)
        {
            MessengerInstance = messenger;
            _serviceLocator = serviceLocator;
        }

        public Uri Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                RaisePropertyChanged();
            }
        }

        public virtual IWebBrowserBridge WebBrowserBridge
        {
            get
            {
                // Created lazily on first read; only the setter calls RegisterHandlers, so a
                // bridge created here has no handlers registered through that path.
                return _webBrowserBridge
                    ?? (_webBrowserBridge = new WebBrowserFactoryBridge(this, _serviceLocator));
            }
            set
            {
                // Handlers are registered for the new bridge before views are told the property
                // changed.
                _webBrowserBridge = value;
                RegisterHandlers();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Registers the message handlers available for this type of WebBrowserBridge.
        /// </summary>
        protected virtual void RegisterHandlers()
        {
        }

        public EnvironmentDTO EnvironmentDto
        {
            get
            {
                return _environmentDto;
            }
            set
            {
                if (_environmentDto != value)
                {
                    _environmentDto = value;
                    RaisePropertyChanged();
                }
            }
        }


        public IWorkstationObject SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                _selectedObject = value;
                // Passes the object to the menu, so OnWindowIdSet must already have created the
                // menu view model.
                _menuItemViewModel.SelectedObject = _selectedObject;
            }
        }

        public string Title
        {
            // Never returns null, even when null was assigned.
            get { return _title ?? string.Empty; }
            set
            {
                _title = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     Get or set the parent window identifier
        /// </summary>
        public string ParentWindowId { get; set; }



        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;

                    RaisePropertyChanged();
                }
            }
        }

        public void Initialize()
        {
            if (!_isInitialized)
            {
                // Subscribes on the ParentWindowId token, so that id must be set before the first
                // call; the flag keeps later calls from registering twice.
                MessengerInstance.Register<MainViewModelStatusChangedMsg>(this, ParentWindowId, (msg) => { HandleUIChangedMsg(msg); });
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Handles the main window changed status update message.
        /// </summary>
        /// <remarks>All changed stated must be handled in a WebPageView</remarks>
        /// <param name="msg">The message containing the changed state.</param>
        private void HandleUIChangedMsg(MainViewModelStatusChangedMsg msg)
        {
            // Ignores messages while inactive, null messages and messages this instance sent
            // itself.
            if(!IsActive || msg == null || msg.Sender == this)
            {
                return;
            }
            var element = msg.ChangedUIElement;
            switch (element)
            {
                // Refresh is the only status change acted on here; every other change is ignored.
                case ChangedStatusElement.Refresh:
                    WebBrowserBridge.Refresh();
                    break;
                default:
                    break;
            }
        }

        public Func<bool> OnClose { get; set; }

        protected override void OnWindowIdSet()
        {
            base.OnWindowIdSet();
            // Selected object changes are received on this view model's own WindowId token.
            MessengerInstance.Register<SelectedObjectChangedMessage>(this, WindowId, UpdateSelectedObject);
            // The menu is resolved per WindowId and copies PluginId and WindowInfoKey now, so both
            // must be set before WindowId is assigned.
            var pluginMenu = _serviceLocator.GetInstance<PluginBrowserMenuItemViewModel>(WindowId);
            pluginMenu.WindowId = WindowId;
            pluginMenu.PackageId = PluginId;
            pluginMenu.WindowInfoKey = WindowInfoKey;
            pluginMenu.Initialize();
            MenuItemViewModel = pluginMenu;
        }

        private void UpdateSelectedObject(SelectedObjectChangedMessage selectedObjectMessage)
        {
            // A null selection leaves the current object and menu unchanged.
            if (selectedObjectMessage.SelectedObject == null) { return; }
            SelectedObject = selectedObjectMessage.SelectedObject;
        }



        public IPluginBrowserMenuItemViewModel MenuItemViewModel
        {
            get
            {
                // Hides the menu from bindings without discarding it; IsMenuApplicable raises a
                // change for this property.
                if (IsMenuApplicable)
                {
                    return _menuItemViewModel;
                }
                else
                {
                    return null;
                }
            }
            protected set
            {
                _menuItemViewModel = value;
                RaisePropertyChanged();
            }
        }

        public PluginSmartFolder PluginSmartFolder
        {
            get
            {
                return _pluginSmartFolder;
            }
            set
            {
                // Also sets PluginId and Title from the folder, raising the Title change
                // notification.
                PluginId = value.PackageId;
                Title = value.Text;
                _pluginSmartFolder = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this plugin browser's menu should be shown
        /// </summary>
        public bool IsMenuApplicable
        {
            get
            {
                return _isMenuApplicable;
            }
            set
            {
                _isMenuApplicable = value;
                RaisePropertyChanged();
                // MenuItemViewModel depends on this flag, so bindings are told to read it again.
                RaisePropertyChanged(nameof(MenuItemViewModel));
            }
        }

        public ProjectDTO ProjectDto { get; internal set; }

        protected override void OnViewModelUnregistered(string windowId)
        {
            // Unregisters and drops the menu before removing the status message subscription made
            // in Initialize.
            _menuItemViewModel.Unregister<PluginBrowserMenuItemViewModel>();
            _menuItemViewModel = null;
            MessengerInstance.Unregister<MainViewModelStatusChangedMsg>(this, ParentWindowId);
            base.OnViewModelUnregistered(windowId);
        }


        /// <summary>
        /// Called when the plugin browser closes. Proceeds if there are no changes in the WebView
        /// </summary>
        /// <returns><c>true</c> if closing can continue; otherwise <c>false</c></returns>
        public bool PromptUserToSaveBeforeClose()
        {
            // Returns false when no OnClose callback is set; otherwise the callback decides.
            return OnClose != null && OnClose();
        }

        public bool IgnoreWindowCloseHandler => false;

        /// <summary>
        /// A unique identifier per opened SmartFolder
        /// </summary>
        public string UniqueId
        {
            get
            {
                // Combines the window and plugin ids, so "w1" and "pkg" give "w1/pkg".
                return $"{WindowId}/{PluginId}";
            }
        }
    }
   
}
