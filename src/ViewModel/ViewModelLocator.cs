/*
 * Sets up the application's dependency injection on MvvmLight's SimpleIoc and offers static
 * helpers to resolve, release and tear down what the container holds. The static constructor binds
 * CommonServiceLocator to SimpleIoc.Default before any other member of the class can run. Register
 * then maps the shared services, data providers, view models and validators.
 * RegisterDesktopOverride replaces a set of those mappings with desktop variants, so it belongs
 * after Register. Other code resolves through the WorkstationServiceLocator property, which needs
 * Register's IWorkstationServiceLocator mapping. Cleanup disposes the one-tier window if it was
 * built, shuts down CefSharp and resets the default container, after which Register can fill it
 * again.
 */
using CefSharp;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Workstation;
using Workstation.Desktop.View.Services;
using Workstation.Desktop.ViewModel.ConstantData;
using Workstation.Model.Services;
using Workstation.Model.Services.Consul;
using Workstation.Model.Services.Rest;
using Workstation.Model.Services.Rest.Authentication;
using Workstation.Model.Services.Cloud;
using Workstation.Model.Services.Local;
using Workstation.Model.Services.DB;
using Workstation.Model.Services.Infrastructures;
using Workstation.Model.Services.Common;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel;
using Workstation.ViewModel.ConstantData;
using Workstation.ViewModel.Dialogs;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.MainMenu;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.PropertiesViewModels;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Services.Infrastructures;
using Workstation.ViewModel.Services.Menu;
using Workstation.ViewModel.Services.Menu.Interfaces;
using Workstation.ViewModel.Services.Operations;
using Workstation.ViewModel.Services.Widgets;
using Workstation.ViewModel.Utils;
using Workstation.ViewModel.Validators;
using Workstation.ViewModel.WebBrowserBridges;
using Workstation.ViewModel.WebHandlers;
using Workstation.ViewModel.Widgets;
using Workstation.ViewModel.Widgets.Menus;
using Workstation.ViewModel.Widgets.TreeView;
using Workstation_Integration;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Common.Logging;

namespace Workstation.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// One logger shared by the static members, named after this class's full type name.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(ViewModelLocator).FullName);

        /// <summary>
        /// Replaces general mappings made by Register with desktop implementations, in the given
        /// container or SimpleIoc.Default. Each pair below first unregisters the interface, which
        /// drops the earlier mapping and any instance the container already built for it. The
        /// following Register then binds a new class without colliding with a different class
        /// already bound to the same interface.
        /// </summary>
        public static void RegisterDesktopOverride(SimpleIoc targetIocInstance = null)
        {
            if (targetIocInstance == null)
            {
                targetIocInstance = SimpleIoc.Default;
            }

            // menu trigger
            targetIocInstance.Unregister<IApplicationMenuItemViewModel>();
            // From here on, resolving IApplicationMenuItemViewModel yields the desktop menu item
            // view model instead of the one Register mapped.
            targetIocInstance.Register<IApplicationMenuItemViewModel, DesktopMenuItemViewModel>();

            // constant data
            targetIocInstance.Unregister<IApplicationData>();
            targetIocInstance.Register<IApplicationData, DesktopApplicationData>();

            targetIocInstance.Unregister<IViewFactory>();
            // Passing true makes SimpleIoc build the DesktopViewFactory at once, so its
            // constructor runs inside this call rather than on first request.
            targetIocInstance.Register<IViewFactory, DesktopViewFactory>(true);

            targetIocInstance.Unregister<ISmartFolderData>();
            targetIocInstance.Register<ISmartFolderData, DesktopSmartFolderData>();

            targetIocInstance.Unregister<IArrangeByData>();
            targetIocInstance.Register<IArrangeByData, DesktopArrangeByData>();

            targetIocInstance.Unregister<ISortByData>();
            targetIocInstance.Register<ISortByData, DesktopSortByData>();

            targetIocInstance.Unregister<IDefaultMainViewModelStatusData>();
            targetIocInstance.Register<IDefaultMainViewModelStatusData, DesktopDefaultMainViewModelStatusData>();

            targetIocInstance.Unregister<IDefaultSaveFileDialogStatusData>();
            targetIocInstance.Register<IDefaultSaveFileDialogStatusData, DesktopDefaultSaveFileDialogStatusData>();

            targetIocInstance.Unregister<IExternalUrlData>();
            targetIocInstance.Register<IExternalUrlData, DesktopExternalUrlData>();

            targetIocInstance.Unregister<IDefaultObjectPropertiesStatusData>();
            targetIocInstance.Register<IDefaultObjectPropertiesStatusData, DesktopDefaultObjectPropertiesStatusData>();

            targetIocInstance.Unregister<IPropertiesTabData>();
            targetIocInstance.Register<IPropertiesTabData, DesktopPropertiesTabData>();

            targetIocInstance.Unregister<IOnetierSingleInstance>();
            // The one-tier instance comes from a factory in Desktop mode, and false defers the
            // call until the first request. Because CreateOnetierApi returns null on failure, the
            // resolved value can be null.
            targetIocInstance.Register<IOnetierSingleInstance>(() =>
            {
                return CreateOnetierApi(WinApplicationMode.Desktop);
            }, false);

            // The plugin configuration is swapped the same way, so plugin loading that resolves
            // IPluginConfiguration afterwards gets the desktop settings.
            targetIocInstance.Unregister<IPluginConfiguration>();
            targetIocInstance.Register<IPluginConfiguration, DesktopPluginConfig>();
        }

        /// <summary>
        /// Runs once, before the first use of any static member of this class, so
        /// ServiceLocator.Current already points at SimpleIoc.Default when Register runs. This
        /// binding covers only the default container; a container passed to Register or
        /// RegisterDesktopOverride is not what ServiceLocator.Current returns.
        /// </summary>
        static ViewModelLocator()
        {
            // Captured by the provider lambda below, so ServiceLocator.Current keeps returning
            // this same container object, even after Reset empties it.
            var iocInstance = SimpleIoc.Default;

            // Since neither ServiceLocator.Current nor IServiceLocator is not defined in this module, 
            // it’s not possible to reference it from the ViewModel class directly. We therefore register 
            // it at application start-up using the following line: 
            ServiceLocator.SetLocatorProvider(() => iocInstance);

            // Lets components take IServiceLocator as a constructor dependency; the factory hands
            // back ServiceLocator.Current, which is this same default container.
            iocInstance.Register<IServiceLocator>(() => ServiceLocator.Current); 
        }

        /// <summary>
        /// Registers the services, view models and validators.
        /// </summary>
        public static void Register(SimpleIoc targetIocInstance = null)
        {
            // With no container given, registrations go to SimpleIoc.Default, the one
            // ServiceLocator.Current and the static helpers below read from.
            if (targetIocInstance == null)
            {
                targetIocInstance = SimpleIoc.Default;
            }

            // A keyed string entry marks a container that has already been filled, so a second
            // call finds it and returns before adding any mapping. Reset in Cleanup removes the
            // marker, so Register fills the container again after a Cleanup.
            if (targetIocInstance.IsRegistered<String>("alreadyRegistered"))
                return;
            // The marker is stored before any mapping, so once this line has run, later calls on
            // the same container return early whatever happens below.
            targetIocInstance.Register<String>(()=> "Registered", "alreadyRegistered");
			
			// model services
            targetIocInstance.Register<IMSTRFileService, EVRELORFileService>();
            // False is also what the overloads without the flag use, so these services are built
            // on first request. Since SimpleIoc caches instances per key, they are shared after
            // that.
            targetIocInstance.Register<IAPIDataServiceLookups, RestAPIDataServiceLookups>(false);
            targetIocInstance.Register<IAPIUserGroupsServiceLookups, RestAPIUserGroupServiceLookups>(false);
            targetIocInstance.Register<IAPIDataServiceActions, RestAPIDataServiceActions>();
            targetIocInstance.Register<IAPIServerConfigService, RestAPIServerConfigService>(false);
            targetIocInstance.Register<IDBAPIService, DBAPIService>();
            targetIocInstance.Register<IRestService, RestService>();
            targetIocInstance.Register<IConsulService, ConsulService>();
            targetIocInstance.Register<ICloudRestService, CloudRestService>();
            targetIocInstance.Register<ICloudManagerServices, CloudManagerServices>();
            targetIocInstance.Register<IClientFactory, ClientFactory>();
            targetIocInstance.Register<ILiveDossierService, LiveDossierService>();
            targetIocInstance.Register<IPreviewObjectService, PreviewObjectService>();
            targetIocInstance.Register<IConsulSSHManageService, ConsulSSHManageService>();
            targetIocInstance.Register<IConsulActionsService, ConsulActionsService>();
            targetIocInstance.Register<IUserPrivilegeService, UserPrivilegeService>();
            targetIocInstance.Register<IRestEnvironmentPAManageService, RestEnvironmentPAManageService>();
            targetIocInstance.Register<IRemoteDiagnosticsService, RemoteDiagnosticsService>();

            // model data
            targetIocInstance.Register<IExternalUrlData, ExternalUrlData>();
            targetIocInstance.Register<IApplicationData, ApplicationData>();
            targetIocInstance.Register<IDefaultMainViewModelStatusData, DefaultMainViewModelStatusData>(false);
            targetIocInstance.Register<IDefaultSaveFileDialogStatusData, DefaultSaveFileDialogStatusData>(false);
            targetIocInstance.Register<IDefaultObjectPropertiesStatusData, DefaultObjectPropertiesStatusData>(false);

            // register the view models
            targetIocInstance.Register<MainViewModel>(false);

            targetIocInstance.Register<ConnectionViewModel>(false);

            targetIocInstance.Register<AboutViewModel>(false);

            // Properties View Model
            targetIocInstance.Register<EnvironmentPropertiesViewModel>(false);
            targetIocInstance.Register<ProjectPropertiesViewModel>(false);
            targetIocInstance.Register<UserPropertiesViewModel>(false);
            targetIocInstance.Register<UserGroupPropertiesViewModel>(false);
            targetIocInstance.Register<ObjectPropertiesViewModel>(false);
            targetIocInstance.Register<VLDBSummaryViewModel>(false);
            targetIocInstance.Register<AdvancedACLViewModel>(false);
            // View models here are registered by their concrete class, so consumers resolve them
            // by that class; a keyed request such as a window id gets its own cached instance per
            // key.
            targetIocInstance.Register<CoverPageViewModel>();

            // Dialogs View Model
            targetIocInstance.Register<SaveFileDialogViewModel>(false);
            targetIocInstance.Register<MessageBoxViewModel>(false);
            targetIocInstance.Register<WSActionSheetViewModel>(false);
            targetIocInstance.Register<SecurityCloudSignInViewModel>();
            targetIocInstance.Register<ForgotPasswordDialogViewModel>();
            targetIocInstance.Register<SendToLibrariesDialogViewModel>();
            targetIocInstance.Register<LoginAuthenticationDialogViewModel>();
            targetIocInstance.Register<ConsulLoginDialogViewModel>();
            targetIocInstance.Register<GenericLoginDialogViewModel>();
            targetIocInstance.Register<GetShareLinkDialogViewModel>();
            targetIocInstance.Register<PreviewCertificateDialogViewModel>();

            // Dossier editor
            targetIocInstance.Register<DossierEditorViewModel>();
            targetIocInstance.Register<DatasetEditorViewModel>();

            // MenuItemViewModel
            targetIocInstance.Register<DossierMenuItemViewModel>();
            targetIocInstance.Register<PluginBrowserMenuItemViewModel>();

            // Viz Builder
            targetIocInstance.Register<VizBuilderViewModel>();

            // register object browser view models
            targetIocInstance.Register<IApplicationMenuItemViewModel, WorkstationMenuItemViewModel>();
            targetIocInstance.Register<IObjectsBrowsingViewModel, ObjectsBrowsingViewModel>();

            targetIocInstance.Register<ISmartFolderCtrlViewModel, SmartFolderCtrlViewModel>();
            targetIocInstance.Register<ISortByCtrlViewModel, SortByCtrlViewModel>();
            targetIocInstance.Register<IArrangeByCtrlViewModel, ArrangeByCtrlViewModel>();
            targetIocInstance.Register<IViewStyleCtrlViewModel, ViewStyleCtrlViewModel>();
            targetIocInstance.Register<INavigationCtrlViewModel, NavigationCtrlViewModel>();
            targetIocInstance.Register<ISearchCtrlViewModel, SearchCtrlViewModel>();
            targetIocInstance.Register<IPathCtrlViewModel, PathCtrlViewModel>();
            targetIocInstance.Register<BrowserViewModel>();
            targetIocInstance.Register<PluginBrowserViewModel>();

            // Security view model
            targetIocInstance.Register<RowLevelFilterEditorViewModel>();

            targetIocInstance.Register<VLDBEditorViewModel>();

            // Projects
            targetIocInstance.Register<ProjectSelectionDialogViewModel>();
           
            // Administration
            targetIocInstance.Register<PasswordChangeDialogViewModel>();
            targetIocInstance.Register<AdministerUserDialogViewModel>();
            targetIocInstance.Register<AdministerUserGroupDialogViewModel>();
            targetIocInstance.Register<UserManagementCtrlViewModel>();

            // User or usergroup Filter.
            targetIocInstance.Register<UserOrGroupTreeViewModel>();

            targetIocInstance.Register<ProjectsRolesViewModel>();
            targetIocInstance.Register<CreateApplicationDialogViewModel>();
            targetIocInstance.Register<ACLManagementViewModel>(false);
            targetIocInstance.Register<ObjectSecurityAccessViewModel>(false);
            targetIocInstance.Register<TopologyViewModel>();
            targetIocInstance.Register<CertificatesViewModel>();
            targetIocInstance.Register<LicenseViewModel>();

            targetIocInstance.Register<EnvApplicationSelectionViewModel>();
            targetIocInstance.Register<SecurityRoleEditorViewModel>();

            // Widget services
            targetIocInstance.Register<IEnvironmentService, EnvironmentService>();
            targetIocInstance.Register<IBroadcastOperationService, BroadcastOperationService>();
            targetIocInstance.Register<IBrowsingRestObjectService, BrowsingRestObjectService>();
            targetIocInstance.Register<IEditingDossierService, EditingDossierService>();
            targetIocInstance.Register<IEditingRSDService, EditingRSDService>();
            targetIocInstance.Register<IPublishDossierService, PublishDossierService>();
            targetIocInstance.Register<IComparersService, ComparersService>();
            targetIocInstance.Register<ISmartFolderService, SmartFolderService>();
            targetIocInstance.Register<ISortByData, SortByData>();
            targetIocInstance.Register<ISortByService, SortByService>();
            targetIocInstance.Register<IArrangeByData, ArrangeByData>();
            targetIocInstance.Register<IArrangeByService, ArrangeByService>();
            targetIocInstance.Register<IViewStyleService, ViewStyleService>();
            targetIocInstance.Register<ICascadeMenuDataService, CascadeMenuDataService>();
            targetIocInstance.Register<ICoverPageManager, CoverPageManager>();
            targetIocInstance.Register<ICertifyRestObjectService, CertifyRestObjectService>();
            targetIocInstance.Register<ILiveDossierAdaptService, LiveDossierAdaptService>();
            targetIocInstance.Register<ILiveDataImportAdaptService, LiveDataImportAdaptService>();
            targetIocInstance.Register<ICoverPageService, CoverPageService>();
            targetIocInstance.Register<IGlobalizationService, GlobalizationService>();
            targetIocInstance.Register<IUserManagementService, UserManagementService>();
            targetIocInstance.Register<ISmartFolderData, SmartFolderData>();
            targetIocInstance.Register<IPropertiesTabData, PropertiesTabData>();
            targetIocInstance.Register<IRecommendationService, RecommendationService>();
            targetIocInstance.Register<IProjectPropertiesService, ProjectPropertiesService>();
            targetIocInstance.Register<IDossierDragService, DossierDragService>();
            targetIocInstance.Register<IRestEnvironmentPAManageService, RestEnvironmentPAManageService>();
            targetIocInstance.Register<ISendDiagnosticsService, SendDiagnosticsService>();
            targetIocInstance.Register<ICommandManagerService, CommandManagerService>();
            
            // Register validation services
            targetIocInstance.Register<FluentValidation.AbstractValidator<ConnectionViewModel>, ConnectionViewModelValidator>();
            // Each validator is bound to the closed FluentValidation.AbstractValidator type of its
            // view model, so asking for AbstractValidator of that view model yields the matching
            // rules.
            targetIocInstance.Register<FluentValidation.AbstractValidator<SecurityCloudSignInViewModel>, SecurityCloudSignInViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<ForgotPasswordDialogViewModel>, ForgotPasswordViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<LoginAuthenticationDialogViewModel>, LoginAuthenticationViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<ConsulLoginDialogViewModel>, ConsulLoginViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<GenericLoginDialogViewModel>, GenericLoginViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<PasswordChangeDialogViewModel>, PasswordChangeDialogViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<AdministerUserDialogViewModel>, AdministerUserDialogViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<AdministerUserGroupDialogViewModel>, AdministerUserGroupDialogViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<CreateApplicationDialogViewModel>, CreateApplicationDialogViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<ProjectPropertiesViewModel>, ProjectPropertiesViewModelValidator>();
            targetIocInstance.Register<FluentValidation.AbstractValidator<SecurityRoleEditorViewModel>, SecurityRoleEditorViewModelValidator>();
			
            // register settings
            targetIocInstance.Unregister<ISettings>();
            // The preceding Unregister clears any ISettings binding made earlier, so this factory
            // returning the application's Properties.Settings.Default takes its place instead of
            // clashing with it.
            targetIocInstance.Register<ISettings>(() => Properties.Settings.Default);

            // register services
            targetIocInstance.Register<HttpClient>(() => new HttpClient());
            // Maps IMessenger to MvvmLight's process-wide Messenger.Default, so injected
            // messengers and code that uses the static default talk through the same object.
            targetIocInstance.Register<IMessenger>(() => Messenger.Default);
            targetIocInstance.Register<IDefaultFolderPathSetting, DefaultFolderPathSetting>();
            targetIocInstance.Register<ISaveFileDialogSetting, SaveFileDialogSetting>();
            targetIocInstance.Register<IInfrastructureService, InfrastructureService>();
            targetIocInstance.Register<IOpenWebBrowserService, OpenInternalWebBrowserService>();
            targetIocInstance.Register<IOpenExternalWebBrowserService, OpenExternalWebBrowserService>();
            targetIocInstance.Register<IMessageManagementService, MessageManagementService>();
            targetIocInstance.Register<IHttpService, HttpService>();
            targetIocInstance.Register<SamlCredentialsRequestHandler>();
            targetIocInstance.Register<TrustedCredentialsRequestHandler>();

            // register the service locator
            targetIocInstance.Register<ILocalizedConstantsService, LocalizedConstantsService>();
            // The static WorkstationServiceLocator property resolves this mapping, so
            // LocalizedConstants, CreateOnetierApi and Cleanup all need it present in the default
            // container.
            targetIocInstance.Register<IWorkstationServiceLocator, WorkstationServiceLocator>();

            // Deferred with false; RegisterDesktopOverride later replaces this general view
            // factory with DesktopViewFactory and builds that one immediately.
            targetIocInstance.Register<IViewFactory, WorkstationViewFactory>(false);
            targetIocInstance.Register<IWindowService, Workstation.View.Services.WindowService>(false);

            targetIocInstance.Register<MessageBundleHandler>();
            targetIocInstance.Register<EnvironmentHandler>();
            targetIocInstance.Register<DialogHandler>();
            targetIocInstance.Register<SelectedObjectHandler>();
            targetIocInstance.Register<MenuHandler>();
            targetIocInstance.Register<WindowObjectHandler>();
            targetIocInstance.Register<UtilitiesHandler>();
            targetIocInstance.Register<DataHandler>();
            
            // Server mode is the general default; RegisterDesktopOverride unregisters this factory
            // and installs one that passes Desktop mode instead.
            targetIocInstance.Register<IOnetierSingleInstance>(() => {
                return CreateOnetierApi(WinApplicationMode.Server);
            }, false);

            targetIocInstance.Register<IPluginConfiguration, PluginConfig>();
            targetIocInstance.Register<IPluginLoader, PluginLoader>();
            targetIocInstance.Register<IPluginManager, PluginManager>();
            targetIocInstance.Register<IPluginSmartFoldersViewModel, PluginSmartFoldersViewModel>();
        }

        /// <summary>
        /// Builds the one-tier dashboard window from the user's display and number locales and the
        /// given mode. Any exception while resolving the globalization service or constructing the
        /// window is caught and shown in an error popup. The method then returns null, which the
        /// container hands out as the IOnetierSingleInstance.
        /// </summary>
        private static IOnetierSingleInstance CreateOnetierApi(WinApplicationMode applicationMode)
        {
            IOnetierSingleInstance singleInstance = null;
            try
            {
                // Resolved through the static locator, so Register must already have filled the
                // default container when this factory first runs.
                var globalizationService = WorkstationServiceLocator.GetInstance<IGlobalizationService>();
                var displayLCID = globalizationService.DisplayLocale.LCID;
                var numberLCID = globalizationService.NumberLocale.LCID;

                // Both locale values are passed as LCIDs, the numeric culture identifiers,
                // together with the mode chosen by whichever registration path installed the
                // factory.
                singleInstance = new OneTierClientApp.OneTierDashboardWindow(displayLCID, numberLCID, applicationMode);
            }
            catch (Exception ex)
            {
                //Cannot find the desktop DLL?
                MessageBoxHelpers.PopupErrorMessage(ex, LocalizedConstants.LOAD_DESKTOP_DLL_FAILED, (string)null, (IMessenger)null);
            }
           
            // A null result means construction failed and the user has already seen the error
            // popup.
            return singleInstance;
        }

        /// <summary>
        ///     Gets the localized constants service.
        /// </summary>
        public static ILocalizedConstantsService LocalizedConstants
        {
            // Resolved on every access rather than cached, so after Cleanup resets the container,
            // a later read needs Register to have run again.
            get { return WorkstationServiceLocator.GetInstance<ILocalizedConstantsService>(); }
        }

        /// <summary>
        ///     Gets the service locator.
        /// </summary>
        public static IWorkstationServiceLocator WorkstationServiceLocator
        {
            // Each access goes through ServiceLocator.Current, which the static constructor bound
            // to SimpleIoc.Default. Resolution fails if Register has not put
            // IWorkstationServiceLocator into that container.
            get { return ServiceLocator.Current.GetInstance<IWorkstationServiceLocator>(); }
        }

        /// <summary>
        /// Returns instances of all created objects for this resolver.
        /// </summary>
        /// <typeparam name="TService">The service type to return.</typeparam>
        /// <returns></returns>
        public static IEnumerable<TService> GetAllCreatedInstances<TService>()
        {
            // Returns the instances of TService already built in the default container under every
            // key; nothing new is constructed by this call.
            return SimpleIoc.Default.GetAllCreatedInstances<TService>();
        }

        /// <summary>
        /// True once the default container has built at least one instance of TClass under any key;
        /// the check itself builds nothing.
        /// </summary>
        public static bool ContainsCreated<TClass>()
        {
            return SimpleIoc.Default.ContainsCreated<TClass>();
        }

        /// <summary>
        /// Releases the instance of TClass stored under windowId, in the given container or
        /// SimpleIoc.Default. A missing instance only produces a debug log entry, and the
        /// unregister call still runs.
        /// </summary>
        public static void Unregister <TClass> (string windowId, ISimpleIoc ioc = null) where TClass : class
        {
            if (ioc == null)
            {
                ioc = SimpleIoc.Default;
            }

            if (!ioc.ContainsCreated<TClass>(windowId))
            {
                // The lambda form of Debug builds the formatted message only when debug logging is
                // enabled for this logger.
                _logger.Debug(m => m("Unregister with FATAL! Can't find the matched instance by the id and type. !!!" +
                    " Try to unregister the view model by Id({0}), but the unregistered type({1}) is not correct !!!", windowId, typeof (TClass).FullName));
              }

                // Removes just the entry for this key, so instances of TClass held under other
                // window ids stay in the container.
                ioc.Unregister<TClass>(windowId);
        }

        /// <summary>
        /// Finds the given object among the default container's cached instances of TClass and
        /// removes it under whatever key it was stored.
        /// </summary>
        public static void Unregister <TClass> (TClass instance) where TClass : class
        {
            SimpleIoc.Default.Unregister<TClass>(instance);
        }

        /// <summary>
        /// Cleans the up.
        /// </summary>
        public static void Cleanup()
        {
            // Teardown runs in a fixed order: dispose the one-tier window, shut down CefSharp,
            // then empty the container.
            var defaultIoc = SimpleIoc.Default;
            // Checking ContainsCreated first keeps GetInstance from running the factory, and
            // building a window, only to dispose it.
            if (defaultIoc.ContainsCreated<IOnetierSingleInstance>())
            {
                // GetInstance returns the already cached instance. The cast yields null when that
                // instance is not IDisposable or the factory produced null, and then nothing is
                // disposed.
                var onetierSingleInstance = ViewModelLocator.WorkstationServiceLocator.GetInstance<IOnetierSingleInstance>() as IDisposable;
                if (onetierSingleInstance != null)
                {
                    onetierSingleInstance.Dispose();
                }
            }

            // Cef.Shutdown is handed to WorkstationDispatcher.Invoke instead of being called on
            // the current thread; CefSharp expects shutdown on the thread that initialized it.
            WorkstationDispatcher.Invoke(() => Cef.Shutdown());
            // Reset comes last because it drops every registration and cached instance, including
            // the one-tier window and the alreadyRegistered marker.
            defaultIoc.Reset();
        }
    }
}
