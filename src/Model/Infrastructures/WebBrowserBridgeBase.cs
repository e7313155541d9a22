using System;
using System.Collections.Specialized;
using CefSharp;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;

namespace Workstation.Model.Infrastructures
{
    /// <summary>
    ///  Base class for the bridge between master page and client frame work.
    /// </summary>
    public abstract class WebBrowserBridgeBase : IWebBrowserBridge
    {
        protected ILog _logger;
        protected IWebBrowser _webBrowser;
        private IMessenger _messenger;

        private string _windowId;
        private OrderedDictionary _registerAsyncHandlers = new OrderedDictionary();

        protected WebBrowserBridgeBase()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        ///  The instance of IWebBrowser that bridge works with.
        /// </summary>
        public IWebBrowser WebBrowser
        {
            get { return _webBrowser; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("WebBrowser");
                }

                // Assigning the same browser again returns early, so its handlers and event
                // subscriptions are not registered twice.
                if (ReferenceEquals(_webBrowser, value))
                {
                    return;
                }

                _webBrowser = value;

                // Handlers are wired before the frame events are subscribed.
                RegisterHandlers();
                RegisterExecuters();

                _webBrowser.FrameLoadStart += OnFrameLoadStart;
                _webBrowser.FrameLoadEnd += OnFrameLoadEnd;
            }
        }
        
        protected virtual void OnFrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
            // Only main-frame loads are forwarded, in handler registration order.
            if (e.Frame.IsMain)
            {
                int count = _registerAsyncHandlers.Count;
                for (int i = 0; i < count; i++)
                {
                    (_registerAsyncHandlers[i] as IWebBrowserHandler).OnFrameLoadStart();
                }
            }
        }

        protected virtual void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                int count = _registerAsyncHandlers.Count;
                for (int i = 0; i < count; i++)
                {
                    (_registerAsyncHandlers[i] as IWebBrowserHandler).OnFrameLoadEnd();
                }
            }
        }
        /// <summary>
        ///  Load the url.
        /// </summary>
        /// <param name="url"></param>
        public virtual void LoadUrl(string url)
        {
			WebBrowser?.Load(url);
		}

        /// <summary>
        ///  Register all handlers.
        /// </summary>
        private void RegisterHandlers()
        {
            if (WebBrowser == null)
            {
                return;
            }

            WebBrowser.JavascriptObjectRepository.ObjectBoundInJavascript += (sender, e) =>
            {
                _logger.Debug(string.Format("Object {0} was bound successfully.", e.ObjectName));
            };

            RegisterAsyncJsObject(WebBrowser);
        }

        /// <summary>
        ///  Register all Asynchronous Javascript object.
        /// </summary>
        /// <param name="webBrowser"></param>
        private void RegisterAsyncJsObject(IWebBrowser webBrowser)
        {
            webBrowser.JavascriptObjectRepository.ResolveObject += (sender, e) =>
            {
                var repo = e.ObjectRepository;
                string boundObjName = e.ObjectName;
                
                // Objects are bound lazily when the page asks for them by name. Only names
                // registered through RegisterAsyncHandler resolve.
                if (_registerAsyncHandlers.Contains(boundObjName))
                {
                    var handler = _registerAsyncHandlers[boundObjName];

                    // Registered as an async object with default binding options.
                    repo.Register(boundObjName, handler, true, null);
                }
                else
                {
                    // A request for "All" with no handler of that name is not logged as an error.
                    if (boundObjName != "All")
                    {
                        _logger.Error(string.Format("Trying to resolve the object({0}) in JavaScript but failed.", boundObjName));
                    }
                }
            };
        }

        /// <summary>
        ///  Register all the executers in this method.
        /// </summary>
        protected virtual void RegisterExecuters()
        { }

        /// <summary>
        ///  Used to register the handler that will implemenet the method defined in JavaScript.
        /// </summary>
        /// <param name="handlerName">The name of handler to register with. That is the name of JavaScript variable.</param>
        /// <param name="handler">An instance of IWebBrowserHandler.</param>
        public void RegisterAsyncHandler(string handlerName, IWebBrowserHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler", string.Format("handler for {0} can't be null", handlerName));
            }

            // The handler is tied to this bridge before it can be resolved from script.
            handler.WebBrowserBridge = this;
            // OrderedDictionary.Add throws on a duplicate name, so each handler name can be
            // registered only once.
            _registerAsyncHandlers.Add(handlerName, handler);
        }

        /// <summary>
        ///  Get the executer that will be called in JavaScript.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public virtual T GetWebBrowserExecuter<T>()
            where T : IWebBrowserExecuter
        {
            return default(T);
        }

        protected IMessenger MessengerInstance
        {
            get
            {
                // Falls back to the shared default messenger when none was assigned.
                return _messenger ?? Messenger.Default;
            }
            set
            {
                _messenger = value;
            }
        }

        public string WindowId
        {
            get { return _windowId; }
            set { _windowId = value; }
        }

        public virtual void Refresh()
        {
            WebBrowser?.GetBrowser()?.Reload(ignoreCache: false);
        }

        /// <summary>
        /// To test if the handler is initialized.
        /// </summary>
        public virtual bool IsHandlerInitialized<T>()
        {
            return false;
        }
    }
}
