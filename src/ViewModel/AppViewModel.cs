using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CefSharp;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Workstation.Model;
using Workstation.Model.Domain;
using Workstation.Model.Domain.Local;
using Workstation.Model.Domain.RestServer;
using Workstation.Model.Enums;
using Workstation.Model.Services;
using Workstation.Model.Services.Local;
using Workstation.Utils;
using Workstation.Utils.WebHandlers;
using Workstation.View;
using Workstation.View.Interfaces;
using Workstation.View.Services;
using Workstation.View.Utils;
using Workstation.ViewModel.Classes;
using Workstation.ViewModel.Enums;
using Workstation.ViewModel.Extensions;
using Workstation.ViewModel.Managers;
using Workstation.ViewModel.Services;
using Workstation.ViewModel.Utils;
using Workstation.i18N;
using Workstation_Integration;

namespace Workstation.ViewModel
{
    /// <summary>
    /// ViewModel responsible for Setting Up the Application
    /// </summary>
    public class AppViewModel : WorkstationViewModelBase
    {
        #region Fields

        private ISingleInstanceHelper _singleInstanceHelper;

        private IWindowService _winService;
        /// <summary>
        /// The pipe name is per user, so only instances of the same user reach each other. The
        /// server here and the client in SendParametersToExistingInstance must use the same name.
        /// </summary>
        private readonly string _pipeGuid = string.Format("EVRELORWorkstationStreamingPipeGUIDFor{0}",ApplicationInfo.CurrentUser);
        private IPluginManager _pluginManager;

        private bool _disposedValue;
        private NamedPipeServerStream _currentPipeStream;
        private IEnvironmentService _environmentService;
        private ISettings _currentSettings;
        private IGlobalizationService _globalizationService;
        private IOpenWebBrowserService _openInternalWebBrowserService;


        #endregion
        private void ListenForOtherInstances(string appGuid, AppViewModel vm)
        {
            // Grant full access to caller so that it can shutdown this instance when necessary, in spite of elevated permissions.

            PipeSecurity pipeSecurity = GetUserPipeSecurity();

            // Up to 5 server instances may share this name.
            NamedPipeServerStream pipeServer = new NamedPipeServerStream(
                appGuid,
                PipeDirection.InOut,
                5,  // Maximum number of allowed concurrent connections 
                PipeTransmissionMode.Byte,
                PipeOptions.Asynchronous, // Should be asynchronous so application can shutdown while waiting on a connection
                0,
                0,
                pipeSecurity);

            // Wait asynchronously for a connection, passing the state object to the AsyncCallback
            pipeServer.BeginWaitForConnection(state =>
                {
                    // This is an internal termination signal sent to self to release the pipe server.
                    if (_disposedValue)
                    {
                        // No EndWaitForConnection or re-listen happens after Dispose, so once the
                        // flag is set no further server stream is created.
                        return;
                    }

                    // State is the pipeServer object that instigated the async wait
                    NamedPipeServerStream ps = (NamedPipeServerStream)state.AsyncState;

                    string[] args = null;
                    try
                    {
                        ps.EndWaitForConnection(state);
                        // Handle processing from another instance
                        BinaryFormatter formatter = new BinaryFormatter();
                        // Only string[] and string bind. Any other type in the stream throws
                        // SerializationException, which is logged below, so args stays null and
                        // nothing is handled.
                        formatter.Binder = new StringArrayBinder();
                        args = (string[])formatter.Deserialize(ps);
                        ps.Disconnect();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Failed to read arguments from another instance", ex);
                    }
                    finally
                    {
                        // The stream is disposed whether or not reading succeeded. The next
                        // connection gets a fresh server from ListenForOtherInstances.
                        ps.Dispose();
                    }

                    if (args != null)
                    {
                        // The callback runs on a pool thread, so handling is queued onto the
                        // application dispatcher.
                        vm._applicationInstance.InvokeAsync(() =>
                            {
                                vm.HandleArgumentsFormOtherInstances(args);
                            });
                    }

                    try
                    {
                        // Each server stream serves one connection and is then disposed, so a new
                        // one is created here for the next instance. If this fails, listening
                        // stops and later instances time out on Connect, log the error and shut
                        // down.
                        ListenForOtherInstances(appGuid, vm);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Failed to resume listening for other instances", ex);
                    }
                },
                pipeServer);

            // Only the most recent server stream is tracked, and that is the one Dispose releases.
            _currentPipeStream = pipeServer;
        }

        private static PipeSecurity GetUserPipeSecurity()
        {
            // Create a named pipe that only allows the current user access to send messages to it

            PipeSecurity pipeSecurity = new PipeSecurity();

            try
            {
                // If adding the rule fails, the error is logged and the returned PipeSecurity
                // holds no rule for the current user.
                PipeAccessRule pipeAccessRule = new PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                pipeSecurity.AddAccessRule(pipeAccessRule);
            }
            catch (Exception ex)
            {
                _logger.Error("Try to grant logged user access permission but failed", ex);
            }
            return pipeSecurity;
        }

        /// <summary>
        /// Sends parameters to existing instance
        /// </summary>
        /// <param name="args"> The arguments.</param>
        private void SendParametersToExistingInstance(params string[] args)
        {
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(_pipeGuid))
            {
                // Connect throws TimeoutException after 3000 ms with no listening server.
                // StartupWorkflow catches that and shuts this process down anyway.
                int connectionTimeout = 3000;
                pipeClient.Connect(connectionTimeout);
                BinaryFormatter formater = new BinaryFormatter();
                // Written as string[] so the receiving StringArrayBinder accepts it. With no
                // arguments this is an empty array, not null.
                formater.Serialize(pipeClient, args);
                pipeClient.Flush();
            }
        }
        private void BroadCastConnectionChange(RestEnvironment environmentToUse)
        {
            if (environmentToUse == null)
            {
                return;
            }
            MessengerInstance.Send(new ChangeEnvironmentMessage(environmentToUse, EnvironmentAction.Update));
        }

        /// <summary>
        /// Handles the arguments from other instances.
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected void HandleArgumentsFormOtherInstances(params string[] args)
        {
            _applicationInstance.InvokeAsync(async () =>
                {
                    var settings = StartupOptions.GetOptions(args, _currentSettings.IsDeveloperMode);

                    if (settings.ShouldTerminate)
                    {
                        // A terminate option forwarded from another instance is ignored here and
                        // does not shut down this running instance, unlike StartupWorkflow.
                        return;
                    }
                    var fileToOpen = settings.FileLocation;
                    if (fileToOpen != null)
                    {
                        // The comparison is exact, so an extension differing only in case goes to
                        // the connection-file branch.
                        if ((Path.GetExtension(fileToOpen) == Constants.MSTRFILE_EXTENSION))
                        {
                            // Desktop Editor File
                            OpenDesktopEditorWindowFromFile(fileToOpen, CloseWindowOnEditorFailureCallback);
                        }
                        else
                        {
                            // Connection file
                            OpenConnectionWindowFromFile(fileToOpen, BroadCastConnectionChange);
                        }
                    }
                    else
                    {
                        var availableEnvs = await _environmentService.GetEnvironments();
                        // The main window is only requested when a REST environment exists and no
                        // connection window is already open. Otherwise a connection window opens
                        // with a callback that does nothing.
                        if (availableEnvs != null && !_winService.IsWindowOpen<ConnectionViewModel>()
                            && availableEnvs.Values.Any(iEnv => iEnv.WorkstationObjectType == ClientObjectType.RestEnvironment))
                        {
                            var createWindowRequest = new CreateMainWindowMessage(availableEnvs);
                            MessengerInstance.Send(createWindowRequest);
                        }
                        else
                        {
                            var createWindowRequest =
                                new CreateConnectionWindowMessage(env => { });
                            MessengerInstance.Send(createWindowRequest);
                        }
                    }
                    // The test URL is honoured whether or not a file was given.
                    OpenBrowserWindow(settings.TestUrl);
                });
        }
        /// <summary>
        /// Access to Base Applicaiton.  This is mostly to allow unit testing
        /// </summary>
        private IApp _applicationInstance { get; }

        /// <summary>
        /// Gets the service locator instance.
        /// Consider this the preferred method of service location for Workstation views
        /// </summary>
        /// <value>
        /// The service locator.
        /// </value>
        private IWorkstationServiceLocator _WorkstationServiceLocator
        {
            // The locator is fetched once and cached. Assigning the protected field beforehand
            // overrides it.
            get { return _workstationServiceLocator ?? (_workstationServiceLocator = ViewModelLocator.WorkstationServiceLocator); }
        }
        /// <summary>
        /// The cached service locator instance
        /// </summary>
        protected IWorkstationServiceLocator _workstationServiceLocator;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AppViewModel"/> class.
        /// </summary>
        public AppViewModel(IApp applicationInstance, ISingleInstanceHelper instanceHelper, IEnvironmentService environmentService = null, ISettings currentSettings = null, IWindowService windowService = null, bool isDesktop = false, ISplashScreen splashScreen = null, IGlobalizationService globalizationService = null, IPluginManager pluginManager = null, IInfrastructureService infrastructureService = null)
        {
            try
            {
                if (instanceHelper != null)
                {
                    _singleInstanceHelper = instanceHelper;
                }
                _applicationInstance = applicationInstance;

                //Connect Exceptions 
                _applicationInstance.DispatcherUnhandledException += _applicationInstance_DispatcherUnhandledException;

                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
                // A second instance returns here with no services, settings, Exit handler or
                // listener set up. StartupWorkflow's second-instance branch only uses the helper,
                // the application and the pipe name.
                if (!_singleInstanceHelper.isThisTheOnlyInstanceRunning())
                {
                    return;
                }
                string imagePath = "Assets/Images/image_splash_screen.png";
                if (isDesktop)
                {
                    imagePath = "Desktop/Assets/Images/image_splash_screen.png"; //Desktop
                }
                if (splashScreen == null)
                {
                    splashScreen = new SplashScreenWrapper(imagePath);
                }
                splashScreen.Show(true, !AssemblyHelpers.GetInstance().IsDebugging());
                // Services must be registered before the locator lookups below. The desktop
                // override runs after the base registration so its entries take precedence.
                ViewModelLocator.Register();
                if (isDesktop)
                {
                    ViewModelLocator.RegisterDesktopOverride();
                }
                if (environmentService != null)
                {
                    _environmentService = environmentService;
                } else { 
                    _environmentService = _WorkstationServiceLocator.GetInstance<Workstation.ViewModel.Services.IEnvironmentService>(); 
                }
                if (globalizationService != null)
                {
                    _globalizationService = globalizationService;
                } else { 
                    _globalizationService = _WorkstationServiceLocator.GetInstance<IGlobalizationService>(); 
                }
                if (pluginManager != null)
                {
                    _pluginManager = pluginManager;
                }
                else
                {
                    _pluginManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<IPluginManager>();
                }
                _applicationInstance.Exit += _applicationInstance_Exit;

                if (currentSettings == null)
                {
                    _currentSettings = _WorkstationServiceLocator.GetInstance<ISettings>();
                }else { 
                    _currentSettings = currentSettings; 
                }
                // Upgrade runs on every start while IsFirstRun is true. The flag is only cleared
                // after the first-run window is requested.
                if (_currentSettings.IsFirstRun)
                {
                    _currentSettings.Upgrade();
                }

                if (windowService != null)
                {
                    _winService = windowService;
                } else { 
                    _winService = _WorkstationServiceLocator.GetInstance<IWindowService>(); 
                }
                if (infrastructureService == null)
                {
                    infrastructureService = _WorkstationServiceLocator.GetInstance<IInfrastructureService>();
                }
                _openInternalWebBrowserService = infrastructureService.OpenInternalWebBrowserService;

                // Listening starts last, after settings, environment and window services are
                // assigned, because forwarded arguments use all three.
                ListenForOtherInstances(_pipeGuid, this);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller can receive a partially
                // initialised view model.
                _logger.Fatal("Error starting the application", ex);
            }
        }

        /// <summary>
        /// Currents the domain unhandled exception.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="UnhandledExceptionEventArgs" /> instance containing the event data.</param>
        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger.ErrorFormat("Unhandled domain exception: {0}", e.ExceptionObject.ToString());
        }

        /// <summary>
        /// Sets the cef settings.
        /// </summary>
        protected virtual void SetCEFSettings(IGlobalizationService globalizationService, bool isDeveloperMode, int? cefRemoteDebugPort)
        {
            // CEF can be initialised only once per process, so a later call leaves the first
            // settings in place.
            if (!Cef.IsInitialized)
            {

                int lcid = globalizationService.DisplayLocale.LCID;

                CefSettings settings = new CefSettings();
                // This caps the V8 old-generation heap at 8000 MB for every browser.
                settings.CefCommandLineArgs.Add("js-flags", "--max-old-space-size=8000");
                if (isDeveloperMode)
                {
                    settings.LogSeverity = LogSeverity.Verbose;
                    settings.LogFile = Constants.CEF_LOG_PATH;
                    // A remote debugging port is set only in developer mode and only when one was
                    // supplied.
                    if (cefRemoteDebugPort != null)
                    {
                        settings.RemoteDebuggingPort = (int)cefRemoteDebugPort;
                    }
                }
                else
                {
                    settings.LogSeverity = LogSeverity.Disable;
                }

                // The locale names come from the field, while lcid above comes from the parameter.
                // StartupWorkflow passes the same instance for both.
                settings.Locale = _globalizationService.DisplayLocale.Name;
                settings.AcceptLanguageList = _globalizationService.DisplayLocale.Name;
                settings.UncaughtExceptionStackSize = 1;

                CefCustomScheme localScheme = new CefCustomScheme()
                {
                    SchemeName = LocalSchemeHandlerFactory.SchemeName,
                    SchemeHandlerFactory = null,
                    DomainName = Constants.SCHEMA_DOMAIN
                };
                settings.RegisterScheme(localScheme);

                if (lcid == 1041)
                {
                    settings.Locale = "ja";
                }

                // Arg to Disable Web Security
                settings.CefCommandLineArgs.Add("disable-web-security", "disable-web-security");

                // CEF is shut down automatically when the application exits.
                CefSharpSettings.ShutdownOnExit = true;
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;

                // High-DPI support is enabled before Initialize, with all settings complete.
                Cef.EnableHighDPISupport();
                Cef.Initialize(settings);
            }
        }

        #endregion
        /// <summary>
        /// Handles the ApplicationUnhandledException event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DispatcherUnhandledExceptionEventArgs" /> instance containing the event data.</param>
        private void _applicationInstance_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.Fatal("Error starting the application", e.Exception);
            // Marking the exception handled keeps the dispatcher running instead of ending the
            // process. Every dispatcher exception is logged with this startup message.
            e.Handled = true;
        }

        /// <summary>
        /// Closes all sessions and releases resources on exit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExitEventArgs"/> instance containing the event data.</param>
        private void _applicationInstance_Exit(object sender, ExitEventArgs e)
        {
            var isClosingSessions = true;
            var connectionTimeout = (int) TimeSpan.FromSeconds(3).TotalMilliseconds;
            // The wait ends when session closing finishes or after 3 s, whichever comes first. The
            // continuation clears the flag off this thread, so the loop below polls it every 100
            // ms and blocks Exit until then.
            Task.WhenAny(_environmentService.CloseAllSessionsUponExit(), Task.Delay(connectionTimeout)).ContinueWith(t=>isClosingSessions=false);
            while (isClosingSessions)
            {
                System.Threading.Thread.Sleep(100);
            }
            // The pipe listener is stopped before the locator is cleaned up and the
            // single-instance hold is released.
            Dispose();
            ViewModelLocator.Cleanup();
            _singleInstanceHelper.CleanUp();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        private void Dispose()
        {
            // Exit may call this more than once, so repeated calls do nothing.
            if (_disposedValue) return;

            // The flag is set before the stream is disposed because disposing completes the
            // pending wait, and the callback must see the flag and return without reading or
            // re-arming a new server.
            _disposedValue = true;

            if (_currentPipeStream != null)
            {
                // disposing the stream will force the await to complete
                _currentPipeStream.Dispose();
                _currentPipeStream = null;
            }
        }
 
        /// <summary>
        /// Runs the application workflow code
        /// </summary>
        /// <param name="args">The arguments.</param>
        public async Task StartupWorkflow(params string[] args)
        {      
            // The data directory is set before the instance check, so both the first and a
            // forwarding instance have it.
            _applicationInstance.DataDirectory = DBContextConnectionHelper.GetConnectionStringPath();

            //Check if application is alrady running
            if (_singleInstanceHelper.isThisTheOnlyInstanceRunning())
            {
                var startupOptions = StartupOptions.GetOptions(args, _currentSettings.IsDeveloperMode);
                if (startupOptions.ShouldTerminate)
                {
                    // A terminate option given to the first instance shuts it down before CEF,
                    // plugins or windows are initialised.
                    _applicationInstance.Shutdown();
                    return;
                }
                // The locale override is applied before SetCEFSettings, which reads DisplayLocale
                // to configure CEF.
                if (startupOptions.Locale != null)
                {
                    _globalizationService.CurrentUILocale = startupOptions.Locale;
                    _globalizationService.CurrentSettingsLocale = startupOptions.Locale;
                }

                _logger.Debug(m =>
                    m("Started Application using locale {0}",
                        _globalizationService.CurrentUILocale?.LCID));
                SetCEFSettings(_globalizationService, _currentSettings.IsDeveloperMode, startupOptions.RemoteDebugPort);
                _pluginManager.Init(_currentSettings.IsDeveloperMode);

                await StartApplication(startupOptions.FileLocation);

                OpenBrowserWindow(startupOptions.TestUrl);
            }
            else
            {
                // A forwarding instance always shuts down, even when forwarding failed.
                try
                {
                    //pass commandline arguments to existing instance and shudown this process
                    SendParametersToExistingInstance(args);
                }
                catch (Exception ex)
                {
                    string sErrorMsg =
                        "Another application is existing but failed to handle this action. Please try it later!";
                    _logger.Error(sErrorMsg, ex);
                }
                _applicationInstance.Shutdown();
            }
        }
        /// <summary>
        /// Opens a Cef Browser Window to show the given website.
        /// 
        /// This function is only used for testing puposed since we cannot load
        /// alternate URLs using Command Lines. It should not be used to accept external data.
        /// </summary>
        /// <param name="testUrl">File URL or HTTP Web address</param>
        private void OpenBrowserWindow(string testUrl)
        {
            // Blank or invalid URLs are ignored silently, so `new Uri` below only receives valid
            // input.
            if (string.IsNullOrWhiteSpace(testUrl) || !testUrl.IsValidUri())
            {
                return;
            }

            _logger.Debug($"An web page({testUrl}) is opened after Application Started");
            var browserWindowRequest = new CreateBrowserWindowMessage { AddressToOpen = new Uri(testUrl) };
            MessengerInstance.Send(browserWindowRequest);
        }

        /// <summary>
        /// Starts the application.
        /// </summary>
        /// <returns></returns>
        private async Task StartApplication(string fileLocation)
        {
            // Localized resources are loaded before any window is requested so views can resolve
            // them.
            LocalizationUtilities.LoadLocalizedResources(_applicationInstance.Resources, _pluginManager);
            PreloadOnetierFramework();
            if (fileLocation != null)
            {
                // This keeps the app alive while startup windows open and close. It is switched
                // back to OnLastWindowClose by the editor callback, by the main-window startup, or
                // by CloseAppOnFailureCallback.
                _applicationInstance.ShutdownMode = ShutdownMode.OnExplicitShutdown; // We want to manually close the editor app using close window function.
                if ((Path.GetExtension(fileLocation) == Constants.MSTRFILE_EXTENSION))
                {
                    // Desktop Editor File
                    await MainWindowStartupWorkstation();
                    // The editor opens only after the main-window startup, which has already set
                    // OnLastWindowClose.
                    OpenDesktopEditorWindowFromFile(fileLocation, CloseWindowOnEditorFailureCallback);
                }
                else
                {
                    // Connection file
                    OpenConnectionWindowFromFile(fileLocation, CloseAppOnFailureCallback);
                }
            }
            else
            {
                await MainWindowStartupWorkstation();
            }
        }

        private async Task MainWindowStartupWorkstation()
        {
            if (_currentSettings.IsFirstRun)
            {
                FirstRunStartupWorkflow();
                // The first-run flag is cleared and saved only after the first-run window has been
                // requested.
                _currentSettings.IsFirstRun = false;
                _currentSettings.Save();
            }
            else
            {
                await StandardStartupWorkflow();
            }
        }

        /// <summary>
        /// called as part of startup sequence on separate thread to load the neccessary oneTier dlls
        /// </summary>
        private void PreloadOnetierFramework()
        {
            // Preloading is skipped under unit tests and runs in the background. A failure is only
            // logged and does not block startup.
            if (!AssemblyHelpers.IsRunningForUnitTest)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // calling the initialize oneTier dlls
                        _WorkstationServiceLocator.GetInstance<IOnetierSingleInstance>().PreInitOneTier();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Try to preload one tier dll but failed", ex);
                    }
                });
            }
        }

        /// <summary>
        /// Opens the main window showing the environments folder on the first run.
        /// </summary>
        private void FirstRunStartupWorkflow()
        {
            _applicationInstance.ShutdownMode = ShutdownMode.OnLastWindowClose;

            var createWindowRequest = new CreateMainWindowMessage();
            

            createWindowRequest.InitialStatus = new MainViewModelStatus() { BrowseObjectKey = Enums.SmartFolder.Environments };
            MessengerInstance.Send(createWindowRequest);
        }



        /// <summary>
        /// Loads Environments and opens main window with all loaded environments
        /// </summary>
        private async Task StandardStartupWorkflow()
        {
            var availableEnvs = await _environmentService.GetEnvironments();

            // The shutdown mode switches only after environments are loaded, just before the main
            // window is requested.
            _applicationInstance.ShutdownMode = ShutdownMode.OnLastWindowClose;

            var createWindowRequest = new CreateMainWindowMessage(availableEnvs);
            MessengerInstance.Send(createWindowRequest);
        }
        /// <summary>
        /// If available, loads projects from previous REST Servers
        /// </summary>
        /// <returns></returns>
        private async Task LoadProjectsForConnectingRestEnvironments(IReadOnlyDictionary<string, IWorkstationEnvironment> availableEnvs)
        {
            // Only REST environments still in the Connecting state are reconnected. The result is
            // not used.
            var connectingEnvironments = availableEnvs
                .Where(p => p.Value is RestEnvironment)
                .Select(p => (RestEnvironment)p.Value)
                .Where(restEnv => restEnv.Status == ConnectionStatus.Connecting)
                .ToList();

            if (connectingEnvironments.Any())
            {
                var result = await _environmentService.ConnectToEnvironment(connectingEnvironments);
            }
        }
        private void OpenDesktopEditorWindowFromFile(string fileLocation, Action<string> closeWindowOnEditorFailureCallback)
        {
            var file = new LocalFileInfo(LocalDataObjectHelper.GetLocalProject(), fileLocation);

            //Use this to close the create file editor window if there is an error
            string editorWindowId = string.Empty;
            var createWindowRequest = new CreateDataObjectEditorWindowMessage(file, p =>
            {
                _applicationInstance.ShutdownMode = ShutdownMode.OnLastWindowClose; // After the editor startup process is complete change the Shutdown mode back to Default.
                // A null result means the editor failed, so its window is closed by id.
                if (p == null)
                {
                    closeWindowOnEditorFailureCallback?.Invoke(editorWindowId); // Close the Editor Window
                }
            });
            // The callback captures editorWindowId, so it must be assigned before the message is
            // sent. The callback then closes the right window on failure.
            editorWindowId = createWindowRequest.Id;
            MessengerInstance.Send(createWindowRequest);
        }

        /// <summary>
        /// Closes the editor window on editor failure CB.
        /// </summary>
        /// <param name="windowId">The window identifier.</param>
        private void CloseWindowOnEditorFailureCallback(string windowId)
        {
            // The windowId is used as the messenger token, so only the window registered with that
            // id receives the close.
            MessengerInstance.Send(new GenericMessage<WindowActions>(WindowActions.Close), windowId);
        }

        /// <summary>
        /// Opens the connection window from file.
        /// </summary>
        /// <param name="fileLocation">The file location.</param>
        /// <param name="callBack">The call back.</param>
        private void OpenConnectionWindowFromFile(string fileLocation, Action<RestEnvironment> callBack)
        {
            _logger.InfoFormat("Workstation was Triggered by file association ");
            var createWindowRequest = new CreateConnectionWindowMessage(fileLocation, callBack);
            MessengerInstance.Send(createWindowRequest);

        }

        /// <summary>
        /// Closes the app on failure CB.
        /// </summary>
        /// <param name="modifiedEnvironment">The modified environment.</param>
        private async void CloseAppOnFailureCallback(RestEnvironment modifiedEnvironment)
        {
            // As async void, any exception here cannot be observed by the caller. The main window
            // opens only if a REST environment exists, otherwise the application shuts down.
            var availableEnvs = await _environmentService.GetEnvironments();
            if (availableEnvs != null
                && availableEnvs.Values.Any(iEnv => iEnv.WorkstationObjectType == ClientObjectType.RestEnvironment))
            {
                // Connecting runs without being awaited, so the main window is requested without
                // waiting for connections.
                LoadProjectsForConnectingRestEnvironments(availableEnvs).RunAsyncNoAwait();
                _applicationInstance.ShutdownMode = ShutdownMode.OnLastWindowClose;
                var createWindowRequest = new CreateMainWindowMessage(availableEnvs);
                MessengerInstance.Send(createWindowRequest);
            }
            else
            {
                _applicationInstance.Shutdown();
            }
        }

        /// <summary>
        /// Restricts deserialization of forwarded arguments to string arrays.
        /// </summary>
        private sealed class StringArrayBinder : SerializationBinder
        {
            /// <summary>
            /// The assembly name is ignored and only the full type name is matched, so string[] and
            /// its string elements are the only graph this binder lets through.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string[]).FullName)
                {
                    return typeof(string[]);
                }
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Unexpected type in forwarded arguments: " + typeName);
            }
        }
    }
}
