/*
 * Wraps a CefSharp browser in a WPF control that signs the embedded pages in to the current
 * environment and routes browser events back to the UI. The constructor resolves services from the
 * locator and installs download, render-process, request, life-span and menu handlers. It also
 * builds a request context with a disk cache and custom scheme handlers, and exposes a few .NET
 * objects to JavaScript. Setting AddressUri or EnvironmentDto calls RefreshCredentials, which
 * fetches session tokens over REST and copies them into the cookie manager and the request
 * handler's headers; an AddressUri change then loads the page. Load errors, and uncaught script
 * errors in developer mode, navigate to a web error page by setting AddressUri, so the same
 * refresh-and-load path runs.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using Common.Logging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Workstation.Model.DTO;
using Workstation.Model.Infrastructures;
using Workstation.Model.Services;
using Workstation.Model.Services.Rest;
using Workstation.Utils;
using Workstation.Utils.WebHandlers;
using Workstation.ViewModel;
using Workstation.ViewModel.Services;
using Cookie = CefSharp.Cookie;

namespace Workstation.View.Widgets
{
    public partial class WebBrowserUserControl : UserControl, INotifyPropertyChanged
    {
        #region IOC

        private readonly IRestService _restService;
        private static readonly ILog _logger = LogManager.GetLogger(typeof(WebBrowserUserControl).FullName);
        /// <summary>
        /// Static and overwritten by every new control. The same instance is also exposed to
        /// JavaScript as constantsService.
        /// </summary>
        private static ILocalizedConstantsService _constantsService;
        private readonly ISettings _currentSettings;

        /// <summary>
        /// Reads the global locator on each access rather than keeping a reference.
        /// </summary>
        private IWorkstationServiceLocator _workstationServiceLocator
        {
            get { return ViewModelLocator.WorkstationServiceLocator; }
        }

        #endregion IOC

        #region Constructor

        public WebBrowserUserControl()
        {
            InitializeComponent();
            var openExternalWebBrowserService = _workstationServiceLocator.GetInstance<IOpenExternalWebBrowserService>();
            var assemblyHelpers = AssemblyHelpers.GetInstance();
            var messenger = (IMessenger)_workstationServiceLocator.GetInstance<IMessenger>();
            // Must be resolved before the DownloadHandler is built and before RegisterObjects
            // exposes it to JavaScript.
            _constantsService = _workstationServiceLocator.GetInstance<ILocalizedConstantsService>();
            _restService = _workstationServiceLocator.GetInstance<IRestService>();
            _currentSettings = (ISettings)_workstationServiceLocator.GetInstance<ISettings>();

            var handler = new DownloadHandler(messenger, _constantsService);
            handler.OnDownloadUpdatedFired += DownloadHandler_OnDownloadUpdatedFired;
            BrowserInstance.LoadError += BrowserInstance_LoadError;
            BrowserInstance.JavascriptObjectRepository.ResolveObject += OnResolveObject;

            BrowserInstance.ResourceHandlerFactory = new EmbeddedSchemeHandlerFactory(Constants.DEFAULT_EMBEDDED_INTERCEPTION_PATH);
            BrowserInstance.DownloadHandler = handler;
            var renderProcessMessageHandler = new RenderProcessMessageHandler();
            renderProcessMessageHandler.OnUncaughtExceptionEvent += RenderProcessMessageHandler_OnUncaughtExceptionEvent;
            BrowserInstance.RenderProcessMessageHandler = renderProcessMessageHandler;

            // The cache folder is the temp path followed by SCHEMA_DOMAIN. Persisting session
            // cookies keeps them in that cache along with the ones RefreshCredentials sets.
            var requestContextSettings = new RequestContextSettings
            {
                CachePath = (Path.GetTempPath())+Constants.SCHEMA_DOMAIN,
                PersistSessionCookies = true,
            };

            // Created before the RequestContext so RefreshCredentials can reach the same cookie
            // store through ContextHandler.
            ContextHandler = new RequestContextHandler();

            ICookieManager cookies = ContextHandler.GetCookieManager();
            if (cookies != null)
            {
                // Lets the cookie manager store cookies for the two custom schemes as well. The
                // null callback means no completion notice is requested.
                cookies.SetSupportedSchemes(new[] { LocalSchemeHandlerFactory.SchemeName, EmbeddedSchemeHandlerFactory.SchemeName }, null);
            }

            BrowserInstance.RequestContext = new RequestContext(requestContextSettings, ContextHandler);
            // Both scheme factories answer only for the SCHEMA_DOMAIN domain. The embedded one
            // here gets null, while the resource handler factory above gets the interception path.
            BrowserInstance.RequestContext.RegisterSchemeHandlerFactory(LocalSchemeHandlerFactory.SchemeName, Constants.SCHEMA_DOMAIN, new LocalSchemeHandlerFactory());
            BrowserInstance.RequestContext.RegisterSchemeHandlerFactory(EmbeddedSchemeHandlerFactory.SchemeName, Constants.SCHEMA_DOMAIN, new EmbeddedSchemeHandlerFactory(null));

            // RefreshCredentials casts this back to DefaultRequestHandler to set the environment
            // URL and session header, so replacing it with another type stops the header update.
            BrowserInstance.RequestHandler = new DefaultRequestHandler(openExternalWebBrowserService, assemblyHelpers, _currentSettings);
            BrowserInstance.LifeSpanHandler = new DefaultLifeSpanHandler(openExternalWebBrowserService);
            BrowserInstance.MenuHandler = new DisableContextMenuHandler();
            RegisterObjects(BrowserInstance);
        }

        #endregion Constructor

        #region Handlers

        /// <summary>
        /// Acts only in developer mode. It sends the browser to the error page with the script
        /// message and its JavaScript stack trace escaped into the query string.
        /// </summary>
        private void RenderProcessMessageHandler_OnUncaughtExceptionEvent(object sender, Exception e)
        {
            if (_currentSettings.IsDeveloperMode)
            {
                var queryStringParameters = new NameValueCollection
                {
                    { "DefaultMessage", Uri.EscapeDataString($"{e.Message}  ") },
                    { "ErrorMessageDetail", Uri.EscapeDataString($"Url {e.Source} Stack:{e.Data["JSStackTrace"]}")}
                };
                // AddressUri is a dependency property, so it has to be set on the UI thread. That
                // is why the update is marshaled through the dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Uri a = Constants.WEB_ERROR_PAGE_URL.ToURI(string.Empty, queryStringParameters);
                    // Skips navigation when the current address is already a base of the error
                    // URI, so an error raised on the error page does not send it there again.
                    if (!AddressUri.IsBaseOf(a))
                    {
                        AddressUri = a;
                    }
                }));
            }
        }

        /// <summary>
        /// Binds EnvironmentDto lazily, when page script first asks for that name. Reading the
        /// dependency property needs the UI thread, hence the dispatcher call.
        /// </summary>
        private void OnResolveObject(object sender, JavascriptBindingEventArgs e)
        {
            IJavascriptObjectRepository repo = e.ObjectRepository;
            if (e.ObjectName == "EnvironmentDto")
            {
                WorkstationDispatcher.Invoke(new Action(() =>
                {
                    repo.Register("EnvironmentDto", EnvironmentDto, true);
                }));
            }
        }

        /// <summary>
        /// Any non-aborted failure is logged and replaced by the error page with the LoadDataFailed
        /// id and the escaped localized text. Setting AddressUri then refreshes credentials and
        /// loads that page.
        /// </summary>
        private void BrowserInstance_LoadError(object sender, LoadErrorEventArgs e)
        {
            // -3 = ERR_ABORTED
            if (e.ErrorCode == CefErrorCode.Aborted)
            {
                return;
            }
            var queryStringParameters = new NameValueCollection
            {
                { "ErrorMessageId", "LoadDataFailed" },
                { "DefaultMessage", Uri.EscapeDataString(_constantsService.LoadDataFailed) }
            };
            _logger.Error(string.Format("Error {0} while loading {1} with error code {2}", e.ErrorText, e.FailedUrl, e.ErrorCode));
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                AddressUri = Constants.WEB_ERROR_PAGE_URL.ToURI(string.Empty, queryStringParameters);
            }));
        }

        /// <summary>
        /// Called once from the constructor, before any address is loaded, so these three names are
        /// available to every page.
        /// </summary>
        private void RegisterObjects(IWebBrowser targetBrowser)
        {
            targetBrowser.JavascriptObjectRepository.Register("logger", _logger);
            targetBrowser.JavascriptObjectRepository.Register("constantsService", _constantsService);
            targetBrowser.JavascriptObjectRepository.Register("versionInfo", ApplicationInfo.ApplicationVersion);
        }

        /// <summary>
        /// While a download is in progress, the browser is hidden behind the loading indicator. Any
        /// update that is no longer in progress shows the browser again.
        /// </summary>
        private void DownloadHandler_OnDownloadUpdatedFired(object sender, DownloadItemEventArg e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (e.DownloadItem.IsInProgress)
                {
                    LoadingSequencer.IsLoading = true;
                    BrowserInstance.Visibility = Visibility.Hidden;
                }
                else
                {
                    LoadingSequencer.IsLoading = false;
                    BrowserInstance.Visibility = Visibility.Visible;
                }
            }));
        }

        #endregion Handlers

        #region Notify

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler into a local before the null check, so an unsubscribe between the
        /// check and the call cannot make it null.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName]string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Notify

        #region WebBrowser Bridge

        public IWebBrowserBridge WebBrowserBridge
        {
            get { return (IWebBrowserBridge)GetValue(WebBrowserBridgeProperty); }
            set { SetValue(WebBrowserBridgeProperty, value); }
        }

        public static readonly DependencyProperty WebBrowserBridgeProperty =
            DependencyProperty.Register("WebBrowserBridge", typeof(IWebBrowserBridge), typeof(WebBrowserUserControl),
            new PropertyMetadata(null, OnBridgeChanged));

        /// <summary>
        /// Gives the new bridge this control's browser. A null new value leaves the previous
        /// bridge's reference untouched.
        /// </summary>
        private static void OnBridgeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bridge = e.NewValue as IWebBrowserBridge;
            if (bridge != null)
            {
                var webBrowser = (d as WebBrowserUserControl).BrowserInstance;
                bridge.WebBrowser = webBrowser;
            }
        }

        #endregion WebBrowser Bridge

        #region AddressUri

        public Uri AddressUri
        {
            get
            {
                return (Uri)GetValue(AddressUriProperty);
            }

            set
            {
                SetValue(AddressUriProperty, value);
            }
        }

        public static readonly DependencyProperty AddressUriProperty =
            DependencyProperty.Register("AddressUri", typeof(Uri),
            typeof(WebBrowserUserControl), new PropertyMetadata(null, AddressUriPropertyChangedCallback));

        /// <summary>
        /// A new address refreshes the cookies and token so each navigation carries the current
        /// session, then the browser is sent to it.
        /// </summary>
        private static void AddressUriPropertyChangedCallback(DependencyObject dependency, DependencyPropertyChangedEventArgs e)
        {
            RefreshCredentials(dependency);
            // WPF calls this callback only when the value actually changes, and Uri compares by
            // value. Assigning an equal URI therefore neither refreshes nor reloads, and null only
            // refreshes credentials.
            if (e.NewValue != null)
            {
                (dependency as WebBrowserUserControl)?.BrowserInstance.Load(e.NewValue.ToString());
            }
        }

        #endregion AddressUri

        #region EnvironmentDto

        public EnvironmentDTO EnvironmentDto
        {
            get
            {
                return (EnvironmentDTO)GetValue(EnvironmentDtoProperty);
            }

            set
            {
                SetValue(EnvironmentDtoProperty, value);
            }
        }

        public static readonly DependencyProperty EnvironmentDtoProperty =
            DependencyProperty.Register("EnvironmentDto", typeof(EnvironmentDTO),
            typeof(WebBrowserUserControl), new PropertyMetadata(null, EnvironmentDtoChangedCallback));

        /// <summary>
        /// A new environment refreshes cookies and headers without navigating. The next AddressUri
        /// change or reload uses them.
        /// </summary>
        private static void EnvironmentDtoChangedCallback(DependencyObject dependency, DependencyPropertyChangedEventArgs e)
        {
            RefreshCredentials(dependency);
        }

        #endregion EnvironmentDto

        #region Authentication

        private const string SESSION_COOKIE_NAME = "iSession";

        /// <summary>
        /// Returns early unless the object is this control and has an EnvironmentDto. Every REST
        /// and cookie call sits inside the try, so failures are only logged and never escape the
        /// property-changed callback.
        /// </summary>
        private static void RefreshCredentials(DependencyObject dependency)
        {
            var thisInstance = dependency as WebBrowserUserControl;
            if (thisInstance == null || thisInstance.EnvironmentDto == null)
            {
                return;
            }

            var requestHandler = thisInstance.BrowserInstance.RequestHandler as DefaultRequestHandler;
            var envDto = thisInstance.EnvironmentDto;
            IRestService restService = thisInstance._restService;
            ICookieManager cookieManager = thisInstance.ContextHandler.GetCookieManager(); ;

            try
            {
                if (cookieManager != null)
                {
                    //Fetch updated cookies.
                    RestSecurityTokens restTokens = restService.GetSessionTokens(envDto);

                    // A null token set leaves existing cookies and headers as they were.
                    if (restTokens != null)
                    {
                        //Get existing session cookies
                        for (int i = 0; i < restTokens.SessionCookies.Count; i++)
                        {
                            // Each REST session cookie is copied field by field into a CefSharp
                            // cookie. It is stored against the server URL when that URL text
                            // contains the cookie's domain, and otherwise against a URL built from
                            // the domain alone.
                            System.Net.Cookie sCookie = restTokens.SessionCookies[i];
                            Cookie cookie = new Cookie()
                            {
                                Name = sCookie.Name,
                                Value = sCookie.Value,
                                Path = sCookie.Path,
                                Domain = sCookie.Domain
                            };

                            //Set cookie with same domain as EVRELOR host.
                            if (envDto.DossierServerURL.Contains(sCookie.Domain))
                            {
                                cookieManager.SetCookieAsync(envDto.DossierServerURL, cookie);
                            }
                            else
                            {
                                //Some other domains were inside cookies, we need to refer to the original host to get these.
                                string schema = sCookie.HttpOnly ? "http://" : "https://";
                                cookieManager.SetCookieAsync($"{schema}{sCookie.Domain}", cookie);
                            }
                        }

                        // The token goes both into a cookie scoped to the server URL's path and
                        // into a request header. For example, a server URL whose path is /dossier
                        // gives the cookie Path /dossier.
                        if (!string.IsNullOrEmpty(restTokens.AuthenticationToken))
                        {
                            //The auth header is returned as session cookie and header for browser.
                            Uri uri = new Uri(envDto.DossierServerURL);
                            Cookie cookie = new Cookie
                            {
                                Name = SESSION_COOKIE_NAME,
                                Value = restTokens.AuthenticationToken,
                                Path = uri.LocalPath
                            };
                            cookieManager.SetCookieAsync(envDto.DossierServerURL, cookie);

                            if (requestHandler != null)
                            {
                                requestHandler.EnvironmentUrl = uri;
                                // Overwrites any earlier token under the same header name, so only
                                // the latest session is sent.
                                requestHandler.Headers[RestService.SESSION_HEADER_NAME] = restTokens.AuthenticationToken;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("There was an error while working with the browser cookies", ex);
            }
        }

        #endregion Authentication

        #region WebBrowser

        private RelayCommand _openDevlopCommand;

        /// <summary>
        /// Created once on first access. The developer-mode check runs on each execution instead of
        /// in CanExecute, so the command stays enabled but does nothing outside developer mode.
        /// </summary>
        public RelayCommand OpenDevlopCommand
        {
            get
            {
                return _openDevlopCommand ??
                    (_openDevlopCommand = new RelayCommand(() =>
                    {
                        if (_currentSettings.IsDeveloperMode)
                        {
                            BrowserInstance.WebBrowser.ShowDevTools();
                        }
                    }));
            }
        }

        private string _title = "";

        /// <summary>
        /// Raises PropertyChanged only when the text differs, so repeated loads of the same page do
        /// not notify bindings.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Mirrors the browser's loading flag on the loading indicator. After a load finishes, it
        /// copies the page title with HTML entities decoded, so A &amp;amp; B becomes A &amp; B.
        /// </summary>
        private void BrowserInstance_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LoadingSequencer.IsLoading = e.IsLoading;
                if (!e.IsLoading && BrowserInstance.Title != null)
                {
                    Title = WebUtility.HtmlDecode(BrowserInstance.Title);
                }
            }));
        }

        #endregion WebBrowser

        /// <summary>
        /// Set once in the constructor before the RequestContext is built. Its cookie manager is
        /// the store that RefreshCredentials writes to.
        /// </summary>
        public IRequestContextHandler ContextHandler { get; private set; }
    }
}
