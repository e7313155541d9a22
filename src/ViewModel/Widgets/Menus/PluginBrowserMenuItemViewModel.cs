/*
 * Builds the menu model for a plugin browser window. It keeps a snapshot of the connected REST
 * environments and gets its menu entries from a PluginBrowserMenuService. Most commands act by
 * sending window or dialog messages over the injected messenger; the help commands call help-menu
 * helpers instead. Initialize must run after construction, because the menu service and the
 * environment list are only set there.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Utils;

namespace Workstation.ViewModel.Widgets.Menus
{
    public class PluginBrowserMenuItemViewModel : WorkstationViewModelBase, IPluginBrowserMenuItemViewModel
    {
        #region Private Fields
        private IEnvironmentService _envService;
        private ILocalizedConstantsService _localizedConstantsService;
        private PluginBrowserMenuService _menuService;
        private IOpenExternalWebBrowserService _openExternalWebBrowserService;
        private IGlobalizationService _globalizationService;
        private IWindowService _windowService;
        private IPluginManager _pluginManager;
        #endregion

        #region Public Properties
        public string PackageId { get; set; } = string.Empty;
        public string WindowInfoKey { get; set; } = string.Empty;

        #endregion

        #region Constructor
        public PluginBrowserMenuItemViewModel(IEnvironmentService envService,
            ILocalizedConstantsService localizedConstantsService, IWindowService windowService,
            IOpenExternalWebBrowserService openExternalWebBrowserService, IGlobalizationService globalizationService,
            IMessenger messenger, IPluginManager pluginManager)
        {
            MessengerInstance = messenger;
            _envService = envService;
            _localizedConstantsService = localizedConstantsService;
            _openExternalWebBrowserService = openExternalWebBrowserService;
            _globalizationService = globalizationService;
            _windowService = windowService;
            _pluginManager = pluginManager;
        }

        public void Initialize()
        {
            // The service is created here rather than in the constructor, so RootMenus returns
            // nothing and OpenTopSubmenuCommand cannot refresh until Initialize has run.
            _menuService = new PluginBrowserMenuService(this, _localizedConstantsService, _windowService, MessengerInstance, _pluginManager);
            // Elements that are not RestEnvironment become null through the "as" cast, which is
            // why CanCreateHyperCard skips nulls. The list is a snapshot, so environments
            // connected later appear only if Initialize runs again.
            ConnectedEnvironments = _envService?.ConnectedEnvironments?.Select(e => (e as RestEnvironment))?.ToList();
        }
        #endregion

        #region IMenuItemViewModel
        public List<RestEnvironment> ConnectedEnvironments { get; set; }
        public Model.Domain.IWorkstationObject SelectedObject { get; set; }
        #endregion

        private List<MenuDataItem> _rootMenus;
        public List<MenuDataItem> RootMenus
        {
            // The service is asked for top menus on the first read only. If the service does not
            // exist yet, the field stays null and the next read tries again.
            get => _rootMenus ?? (_rootMenus = _menuService?.GetTopMenus());
            set
            {
                _rootMenus = value;
                RaisePropertyChanged(nameof(RootMenus));
            }
        }

        private RelayCommand<MenuDataItem> _openTopSubmenuCommand;
        public RelayCommand<MenuDataItem> OpenTopSubmenuCommand
        {
            // Opening any top submenu rebuilds the whole menu list from the current one. The
            // result goes through the setter so that the view is notified.
            get { return _openTopSubmenuCommand ?? (_openTopSubmenuCommand =
                    new RelayCommand<MenuDataItem>((p) => { RootMenus = _menuService.RefreshMenus(this, RootMenus); })); }
        }

        private RelayCommand _createHyperCardCommand;
        public RelayCommand CreateHyperCardCommand
        {
            get
            {
                return _createHyperCardCommand ?? (_createHyperCardCommand = new RelayCommand(async () =>
                {
                    // The new card is created in the context of this window's id and the
                    // environment snapshot taken in Initialize.
                    await HyperCardHelpers.CreateNewHyperCard(WindowId, ConnectedEnvironments, MessengerInstance);

                }, CanCreateHyperCard));
            }
        }


        /// <summary>
        /// Enabled only when at least one non-null environment reports that its cards version is
        /// supported. For example, [null, an environment whose ApiStatus is null] gives false.
        /// </summary>
        private bool CanCreateHyperCard()
        {

            if (!ConnectedEnvironments.IsEmpty())
            {
                return ConnectedEnvironments.Any(e =>
                {
                    if(e == null) return false;
                    return   e.ApiStatus?.IsCardsVersionSupported() == true;
                });
            }
            return false;
        }

        private RelayCommand _closeWindowCommand;
        public RelayCommand CloseWindowCommand
        {
            get { return _closeWindowCommand ?? (_closeWindowCommand = new RelayCommand(() =>
            {

                    // The window id is the messenger token, so only recipients registered under
                    // this window's id get the close request.
                    MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), WindowId);
                })); }
        }

        private RelayCommand<MenuDataItem> _bringFrontCommand;
        public RelayCommand<MenuDataItem> BringFrontCommand
        {
            get { return _bringFrontCommand ?? (_bringFrontCommand = new RelayCommand<MenuDataItem>((p) =>
            {
                // The item's SubKey is the token, so the focus request reaches only the window
                // registered under that key.
                MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus), p.SubKey);
            })); }
        }

        private RelayCommand _bringAllFrontCommand;
        public RelayCommand BringAllFrontCommand
        {
            get
            {
                return _bringAllFrontCommand ?? (_bringAllFrontCommand = new RelayCommand(() =>
                    {
                        // A fixed token is used here instead of a specific window id, so every
                        // recipient registered under it gets the focus request.
                        MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Focus),string.Empty);
                    }));
            }
        }

        private RelayCommand _aboutCommand;
        public RelayCommand AboutCommand
        {
            get { return _aboutCommand ?? (_aboutCommand = new RelayCommand(() =>
            {

                // The about window is parented to this window through ParentWindowId. The message
                // is sent without a token.
                CreateAboutWindowMessage msg = new CreateAboutWindowMessage() { ParentWindowId = WindowId };
                MessengerInstance.Send(msg);
            })); }
        }

        private RelayCommand _onlineHelpCommand;
        public RelayCommand OnlineHelpCommand
        {
            get
            {
                return _onlineHelpCommand ?? (_onlineHelpCommand = new RelayCommand(() =>
                    {
                        // The help page is opened through the external browser service; the
                        // globalization service is passed along to the helper.
                        HelpMenuHelper.DisplayOnlineHelp(_openExternalWebBrowserService, _globalizationService);
                    }));
            }
        }

        private RelayCommand _onlinePrivacyCommand;
        public RelayCommand OnlinePrivacyCommand {
            get { return _onlinePrivacyCommand ?? (_onlinePrivacyCommand = new RelayCommand(() =>
            {
                    HelpMenuHelper.DisplayOnlinePrivacyPolicy(_openExternalWebBrowserService, _globalizationService);
                })); }
        }
    }
}
