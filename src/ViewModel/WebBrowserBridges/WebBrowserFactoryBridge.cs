/*
 * Exposes .NET handler objects to pages in a CefSharp browser and injects JavaScript into its
 * frames. The constructor stores one factory per handler type, keyed by an underscore plus the
 * type's short name. Each factory pulls the handler from the service locator and fills it with
 * state from the parent view model. Assigning WebBrowser hooks the browser's binding,
 * render-process and frame-load events, so nothing is bound or injected before that. When page
 * JavaScript asks for an object by name, its factory runs and the instance is cached in
 * RegisteredAsyncHandlers, which later gets frame-load and context-release notifications in
 * registration order.
 */
using Common.Logging;
using CefSharp;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Workstation.Model.Domain;
using Workstation.Model.DTO;
using Workstation.Model.Infrastructures;
using Workstation.Utils;
using System.Reflection;
using Workstation.Model.Services;
using Workstation.ViewModel.Interfaces;
using Workstation.ViewModel.WebHandlers;
using Workstation.Utils.WebHandlers;
using Workstation.Utils.Extensions;

namespace Workstation.ViewModel.WebBrowserBridges
{
    public class WebBrowserFactoryBridge: IWebBrowserBridge
    {
        protected ILog _logger = null;
        private IPluginBrowserViewModel _parentViewModel = null;
        private IWorkstationServiceLocator _workstationServiceLocator = null;
        private static readonly string JAVASCRIPT_WORKSTATION_PATH = "Workstation.Assets.Embedded.JavaScript.Dist.workstation.js";
        /// <summary>
        /// Keys come from DecodeTypeKey; the string argument is the id handed to the service
        /// locator, which is the parent's UniqueId at every call site here. Registering the same
        /// type again replaces its factory.
        /// </summary>
        protected Dictionary<string, Func<string, IWebBrowserHandler>> RegisteredHandlers { get; } = new Dictionary<string, Func<string, IWebBrowserHandler>>();  
        protected IWebBrowser _webBrowser = null;
        private IMessenger _messenger = null;
        /// <summary>
        /// Inclusive bounds of the HTTP status range that IsLastStatusCodeSuccess counts as a
        /// successful last load.
        /// </summary>
        private const int SUCCESSFUL_STATUS_RANGE_START = 200;
        private const int SUCCESSFUL_STATUS_RANGE_END = 299;

        /// <summary>
        /// Executed in this order in the main frame at each load start, but only when no custom
        /// script list was given.
        /// </summary>
        private readonly IReadOnlyList<string> DefaultScripts = new List<string>() { Constants.JAVASCRIPT_UTILITIES_PATH, JAVASCRIPT_WORKSTATION_PATH };
        /// <summary>
        /// Custom scripts from the constructor, injected on each JavaScript context creation
        /// instead of the defaults; may be null.
        /// </summary>
        private List<string> _scriptsToLoad;


        /// <summary>
        /// additionalInit runs on every freshly resolved instance before it is returned, so
        /// per-window state is applied each time the factory is invoked, not once at registration.
        /// </summary>
        private void RegisterAvailableHandlers<T>(Func<T, T> additionalInit = null)  where T : IWebBrowserHandler
        {
            var token = this.DecodeTypeKey<T>();
            if (additionalInit != null)
            {
                RegisteredHandlers[token] = (string id) =>
                {
                    var handle = _workstationServiceLocator.GetInstance<T>(id);
                    return additionalInit(handle);
                };
            }
            else
            {
                RegisteredHandlers[token] = (string id) =>
                {
                    var handle = _workstationServiceLocator.GetInstance<T>(id);
                    return handle;
                };
            }
        }

        public WebBrowserFactoryBridge(IPluginBrowserViewModel parentViewModel, IWorkstationServiceLocator workstationServiceLocator, List<string> scriptsToLoad = null)
        {
            parentViewModel.EnsureObjectNotNull(nameof(parentViewModel));
            _logger = LogManager.GetLogger(GetType().FullName);
            _parentViewModel = parentViewModel;
            // Each factory reads WindowId when it runs, so a later change affects only handlers
            // created afterwards.
            WindowId = parentViewModel.WindowId;
            _workstationServiceLocator = workstationServiceLocator;
            RegisterAvailableHandlers<MessageBundleHandler>();
            _scriptsToLoad = scriptsToLoad;
            // Each initializer below marks its type in _initializedHandlers, so
            // IsHandlerInitialized<T> turns true only after that factory has run at least once;
            // MessageBundleHandler has no initializer and is never marked.
            RegisterAvailableHandlers<EnvironmentHandler>((instance) =>
            {
                instance.CurrentEnvironmentDto = parentViewModel.EnvironmentDto;
                _initializedHandlers[this.DecodeTypeKey<EnvironmentHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<DialogHandler>((instance) =>
            {
                instance.WindowId = WindowId;
                instance.CurrentEnvironmentDto = parentViewModel.EnvironmentDto;
                instance.RegisterMessages();
                instance.SelectedObject = parentViewModel.SelectedObject;
                _initializedHandlers[this.DecodeTypeKey<DialogHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<SelectedObjectHandler>((instance) =>
            {
                instance.WindowId = WindowId;
                instance.CurrentEnvironmentDto = parentViewModel.EnvironmentDto;
                instance.CurrentProjectDto = parentViewModel.ProjectDto;
                instance.SelectedObject = parentViewModel.SelectedObject;
                _initializedHandlers[this.DecodeTypeKey<SelectedObjectHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<MenuHandler>((instance) =>
            {
                instance.SelectedObject = parentViewModel.SelectedObject;
                instance.SetIds(WindowId, parentViewModel.PluginId);
                _initializedHandlers[this.DecodeTypeKey<MenuHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<WindowObjectHandler>((instance) =>
            {
                instance.SetIds(WindowId, parentViewModel.PluginId, ItemId);
                instance.WindowServiceProvider = parentViewModel;
                // Routes the parent's close callback to this instance; each newly created
                // WindowObjectHandler replaces the previous assignment.
                parentViewModel.OnClose = instance.OnClose;
                instance.IgnoreClose = parentViewModel.IgnoreWindowCloseHandler;
                _initializedHandlers[this.DecodeTypeKey<WindowObjectHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<UtilitiesHandler>((instance) =>
            {
                instance.CurrentEnvironmentDto = parentViewModel.EnvironmentDto;
                _initializedHandlers[this.DecodeTypeKey<UtilitiesHandler>()] = true;
                return instance;
            });
            RegisterAvailableHandlers<DataHandler>((instance) =>
            {
                _initializedHandlers[this.DecodeTypeKey<DataHandler>()] = true;
                return instance;
            });
        }

        
        /// <summary>
        /// Filled only by the factory initializers; instance field initializers run before the
        /// constructor body, so it exists although it is declared after the constructor.
        /// </summary>
        private Dictionary<string, bool> _initializedHandlers = new Dictionary<string, bool>();

        public bool IsHandlerInitialized<T>()
        {
            return _initializedHandlers.ContainsKey(this.DecodeTypeKey<T>());
        }


        /// <summary>
        /// The object to which the handlers are attached.
        /// </summary>
        public IWebBrowser WebBrowser
        {
            set
            {
                // Null is rejected; assigning the same instance again returns early, so events are
                // not subscribed twice.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(WebBrowser));
                }
                if (_webBrowser == value)
                {
                    return;
                }

                _webBrowser = value;
                // Binding hooks are installed before RegisterExecuters, the subclass hook, and
                // before the load events below.
                RegisterHandlers();
                RegisterExecuters();

                // Context and uncaught-exception events come only through the project's
                // RenderProcessMessageHandler; with any other handler, scripts in _scriptsToLoad
                // are never injected.
                if (_webBrowser.RenderProcessMessageHandler is RenderProcessMessageHandler)
                {
                    var mh = _webBrowser.RenderProcessMessageHandler as RenderProcessMessageHandler;

                    mh.OnContextCreatedEvent += MessageHandler_OnContextCreatedEvent;
                    mh.OnContextReleasedEvent += MessageHandler_OnContextReleasedEvent;
                    mh.OnUncaughtExceptionEvent += MessageHandler_OnUncaughtExceptionEvent;
                }

                _webBrowser.FrameLoadStart += OnFrameLoadStart;
                _webBrowser.FrameLoadEnd += OnFrameLoadEnd;

                // With the project's DefaultRequestHandler, a DataHandler is created at once for
                // request handling. It is not added to RegisteredAsyncHandlers, so it gets no
                // frame or context notifications, and a page request for _DataHandler runs the
                // factory again.
                var defaultRequestHandler = _webBrowser.RequestHandler as DefaultRequestHandler;
                if (defaultRequestHandler != null)
                {
                    defaultRequestHandler.ForceInternalLaunch = true;

                    var dataHandlerToken = this.DecodeTypeKey<DataHandler>();
                    var dataHandler = RegisteredHandlers[dataHandlerToken].Invoke(_parentViewModel.UniqueId) as DataHandler;
                    defaultRequestHandler.DataHandler = dataHandler;
                }

            }
            get
            {
                return _webBrowser;
            }
        }

        /// <summary>
        /// Entries that are not IWebBrowserHandler are skipped by the null-conditional call.
        /// </summary>
        private void TriggerReleaseContext()
        {
            for (int i = 0, len = RegisteredAsyncHandlers.Count; i < len; i++)
            {
                (RegisteredAsyncHandlers[i] as IWebBrowserHandler)?.OnContextReleased();
            }
        }

        /// <summary>
        /// An uncaught JavaScript exception gives handlers the same OnContextReleased call as a
        /// released context; errors from handlers are logged, not rethrown.
        /// </summary>
        private void MessageHandler_OnUncaughtExceptionEvent(object sender, Exception e)
        {
            try
            {
                TriggerReleaseContext();
            }
            catch (Exception err)
            {
                _logger.Error("There was a problem while releasing the context after a JS uncaught error", err);
            }
        }

        private void MessageHandler_OnContextReleasedEvent(object sender, OnContextChangeEventArgs e)
        {
            try
            {
                // Only the main frame's release is forwarded; iframe contexts leave handlers
                // untouched.
                if (e.Frame.IsMain)
                {
                    TriggerReleaseContext();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("There was a problem while releasing the context", ex);
            }
        }

        private void MessageHandler_OnContextCreatedEvent(object sender, OnContextChangeEventArgs e)
        {
            try
            {
                // Runs for every frame's new context, not only the main frame, so custom scripts
                // reach iframes too.
                LoadScripts(_scriptsToLoad, e.Frame);
            }
            catch (Exception ex)
            {
                _logger.Error("Could not execute scripts", ex);
            }
        }

        /// <summary>
        /// Builds DevTools source comments. For a resource whose URI path ends in workstation.js,
        /// it yields a sourceURL line naming workstation.js and a sourceMappingURL line with the
        /// full URI plus .map. If no URI is found, it returns an empty string.
        /// </summary>
        private static string GetJSMapData(string jsResourcePath)
        {
            string jsMap = string.Empty;
            var jsResourcePathUri = Workstation.Utils.WebHandlers.EmbeddedSchemeHandler.GetUriFromResource(jsResourcePath);
            if (jsResourcePathUri != null)
            {
                string jsFileName = Path.GetFileName(jsResourcePathUri.LocalPath);
                if (!string.IsNullOrEmpty(jsFileName))
                {
                    jsMap += $"\n //# sourceURL={jsFileName}";
                }
                jsMap += $"\n //# sourceMappingURL={jsResourcePathUri.AbsoluteUri}.map";
            }
            return jsMap;
        }

        private string GetFileContents(string jsResourcePath)
        {
            // The path is tried first as a manifest resource name in this assembly, which also
            // gets source comments, then as a file-system path read as-is. A blank path or neither
            // source yields an empty string, which is still passed on for execution.
            var fileContent = string.Empty;
            if (!string.IsNullOrWhiteSpace(jsResourcePath))
            {
                var assets = Assembly.GetExecutingAssembly();
                var resource = assets.GetManifestResourceStream(jsResourcePath);
                if (resource != null)
                {
                    var jsMap = GetJSMapData(jsResourcePath);
                    using (var sr = new StreamReader(resource))
                    {
                        fileContent = $"{sr.ReadToEnd()}{jsMap}";
                    }
                }
                else if (File.Exists(jsResourcePath)) // trying loading from file system
                {
                    using (var sr = new StreamReader(jsResourcePath))
                    {
                        fileContent = $"{sr.ReadToEnd()}";
                    }
                }
            }

            return fileContent;
        }

        private void LoadScripts(IReadOnlyList<string> scriptsToLoad, IFrame targetFrame)
        {
            // A non-empty list runs in list order; an exception while reading one script stops the
            // remaining ones and is only logged.
            if (!scriptsToLoad.IsEmpty())
            {
                try
                {
                    foreach (var scriptPath in scriptsToLoad)
                    {
                        var script = GetFileContents(scriptPath);
                        // The script URL is about:blank and the start line is 1; the appended
                        // sourceURL comment names embedded scripts instead.
                        targetFrame.ExecuteJavaScriptAsync(script, "about:blank", 1);
                    }
                }
                catch (Exception e)
                {
                    _logger.Error("error processing scripts", e);
                }
            }
        }

        /// <summary>
        /// Called when frame started loading
        /// </summary>
        protected virtual void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            try
            {
                // Defaults are injected, and handlers told of load start, only for the main frame
                // and only when no custom scripts were given.
                if (e.Frame.IsMain && _scriptsToLoad.IsEmpty())
                {
                    LoadScripts(DefaultScripts, e.Frame);

                    for (int i = 0, len = RegisteredAsyncHandlers.Count; i < len; i++)
                    {
                        (RegisteredAsyncHandlers[i] as IWebBrowserHandler)?.OnFrameLoadStart();
                    }
                }
            }
            catch (Exception err)
            {
                _logger.Error("Could not register handlers", err);
            }
        }

        /// <summary>
        /// Set only when a main-frame load ends; stays 0 until then, which IsLastStatusCodeSuccess
        /// counts as unsuccessful.
        /// </summary>
        protected int LastHttpStatusCode { get; set; }

        /// <summary>
        /// Called when frame finished loading
        /// </summary>
        protected virtual void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                LastHttpStatusCode = e.HttpStatusCode;

                // Exceptions from handlers are not caught in this method and reach the event's
                // raiser.
                for (int i = 0, len = RegisteredAsyncHandlers.Count; i < len; i++)
                {
                    (RegisteredAsyncHandlers[i] as IWebBrowserHandler).OnFrameLoadEnd();
                }   
            }
        }

        /// <summary>
        /// Registering the JS object ot WebBrowser's javascript engine to allow the back and forth interaction with .NET
        /// </summary>
        protected virtual void RegisterExecuters()
        {

        }

        public virtual void LoadUrl(string url)
        {
            // Does nothing until WebBrowser is assigned.
            WebBrowser?.Load(url);
        }

        /// <summary>
        /// Registering the C# object to WebBrowser's JavaScript engine to allow the interaction between
        /// JavaScript and .NET
        /// </summary>
        private void RegisterHandlers()
        {
            if (WebBrowser == null)
            {
                return;
            }

            // Logs each completed binding at debug level; subscribed once per browser assignment.
            WebBrowser.JavascriptObjectRepository.ObjectBoundInJavascript += (sender, e) =>
            {
                _logger.Debug($"Object {e.ObjectName} was bound successfully.");
            };

            RegisterAsyncJsObject(WebBrowser);
        }
        
        /// <summary>
        /// Async binding: when the JS engine *request* the object to bind
        /// </summary>
        private void RegisterAsyncJsObject(IWebBrowser webBrowser)
        {
            // CefSharp raises ResolveObject when page JavaScript asks to bind an object by name,
            // so handler creation is lazy. A cached instance is reused; otherwise the factory for
            // that key runs with the parent's UniqueId, and its result is cached before binding.
            // Names use the DecodeTypeKey form, for example _MenuHandler.
            webBrowser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
            {
                _logger.Debug($"Object registered {e.ObjectName}");
                var repo = e.ObjectRepository;
                var objectName = e.ObjectName;

                if (RegisteredAsyncHandlers.Contains(objectName))
                {
                    var handler = RegisteredAsyncHandlers[objectName];
                    repo.Register(objectName, handler, isAsync: true, options: null);
                }
                else if (RegisteredHandlers.ContainsKey(objectName))
                {
                    // A factory failure is logged and the name stays unbound; a later request runs
                    // the factory again because nothing was cached.
                    try
                    {
                        var handler = RegisteredHandlers[objectName].Invoke(_parentViewModel.UniqueId);
                        RegisterAsyncHandler(objectName, handler);

                        repo.Register(objectName, handler, isAsync: true, options: null);
                    }
                    catch (Exception exc)
                    {
                        _logger.Error("Exception thrown in 'RegisterAsyncJsObject'.", exc);
                    }
                }
                else if (objectName != "All")
                {
                    _logger.Error(string.Format("Trying to resolve the object({0}) in JavaScript but failed.", objectName));
                }
            };
        }
        /// <summary>
        /// The dictionary to hold available handler instances.
        /// </summary>
        protected OrderedDictionary RegisteredAsyncHandlers { get; } = new OrderedDictionary();

        /// <summary>
        /// Mannually add a async handler for the dictionary
        /// </summary>
        /// <param name="handlerName"></param>
        /// <param name="handler"></param>
        public void RegisterAsyncHandler(string handlerName, IWebBrowserHandler handler)
        {
            // Sets the handler's back-reference to this bridge; Add throws on an existing name, so
            // each name is cached once.
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler), $"handler for {handlerName} can't be null");
            }
            handler.WebBrowserBridge = this;
            RegisteredAsyncHandlers.Add(handlerName, handler);
        }

        public virtual T GetWebBrowserExecuter<T>() where T : IWebBrowserExecuter
        {
            // Virtual; this base returns default(T), which is null for reference types.
            return default(T);
        }

        protected IMessenger MessengerInstance
        {
            get
            {
                // Falls back to the shared Messenger.Default when no messenger was set or null was
                // assigned.
                return _messenger ?? Messenger.Default;
            }

            set
            {
                _messenger = value;
            }
        }

        public string WindowId { get; set; }

        /// <summary>
        /// Read when the WindowObjectHandler factory runs, so it must be set before page JavaScript
        /// first requests that handler.
        /// </summary>
        public string ItemId { get; set; }

        public virtual void Refresh()
        {
            if (WebBrowser == null)
            {
                return;
            }

            // Reload(false) reloads without ignoring the cache.
            if (IsLastStatusCodeSuccess() || RefreshHandleRegistered() == false)
            {
                WebBrowser.GetBrowser()?.Reload(false);
                return;
            }
        }

        private bool IsLastStatusCodeSuccess()
        {
            // Inclusive: 200 and 299 count as success; 304 and the initial 0 do not.
            return LastHttpStatusCode >= SUCCESSFUL_STATUS_RANGE_START && LastHttpStatusCode <= SUCCESSFUL_STATUS_RANGE_END;
        }

        private bool RefreshHandleRegistered()
        {
            return false;
        }

        private string DecodeTypeKey<T>()
        {
            // Uses only the short type name, so DataHandler gives _DataHandler, and types with the
            // same name in different namespaces share a key.
            string strType = typeof(T).Name;
            return $"_{strType}";
        }
    }
}
