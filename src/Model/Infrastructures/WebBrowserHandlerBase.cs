/*
 * Provides a base for handler objects exposed to the browser page. A handler registers itself on a
 * bridge under HandlerRegisterName, calls page functions by building script text and evaluating it
 * in the bridge's browser, and answers page calls through resolve/reject callback pairs.
 * RegisterToBridge must run first, because both script methods read WebBrowserBridge, which it
 * sets. The Promise overloads run an action, send its result to resolve, and turn any failure into
 * a JSON error passed to reject. Frame and context hooks are empty virtual methods for subclasses.
 */
using CefSharp;
using Common.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Workstation.Model.Exceptions;
using Workstation.Utils.Extensions;

namespace Workstation.Model.Infrastructures
{
    /// <summary>
    /// Javascript handlers base class can get inherited and extended to add more javascript handlers methods.
    /// 
    /// Note: all public methods will be visible from javascript.
    /// </summary>
    public abstract class WebBrowserHandlerBase : IWebBrowserHandler
    {
        #region fields

        /// <summary>
        /// Named after the concrete subclass's full type name, so log entries show which handler
        /// wrote them.
        /// </summary>
        protected ILog _logger;

        #endregion

        #region .ctor

        protected WebBrowserHandlerBase()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sts the web browser bridge for communication between javascript and native code.
        /// </summary>
        public virtual IWebBrowserBridge WebBrowserBridge { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Prefered method to call javascript
        /// </summary>
        /// <param name="methodName">method name in javascript to be called, including the namespace. Example: method = "WorkstationUI.API.SetProjectLoading"; args == "status"  </param>
        /// <param name="args">the value passed as a single string argument to the method</param>
        /// <param name="timeOut">time in seconds</param>
        /// <returns></returns>
        protected async Task<JavascriptResponse> EvaluateScriptAsync(string methodName, string args = null, TimeSpan? timeOut = null)
        {
            methodName.EnsureStringNotEmpty("methodName");
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again; e.g. it's C:\x becomes ('it\'s C:\\x'). A null args
            // gives an empty call ().
            string formatedArgs = args != null ? string.Format(@"('{0}')", args.Replace("\\", "\\\\").Replace("'", "\\'")) : "()";
            // The call runs inside an async arrow function and is awaited, so a page function that
            // returns a promise yields its settled value. An exception is written to the page
            // console, and the result is then undefined rather than a failed evaluation.
            string script = string.Format("(async ()=>{{try{{ return await {0}{1};}} catch(e){{console.error(e)}}}})()", methodName, formatedArgs);

            _logger.Debug(string.Format(" Executed event {0}", script));

            return await WebBrowserBridge?.WebBrowser.EvaluateScriptAsync(script, timeOut);
        }

        /// <summary>
        /// To call javascript function and return the JsonResponse object.
        /// </summary>
        /// <param name="methodName"></param>
        /// <param name="args"></param>
        /// <param name="timeOut"></param>
        protected async Task<JavascriptResponse> EvaluateScript(string methodName, string args = null, TimeSpan? timeOut = null)
        {
            methodName.EnsureStringNotEmpty("methodName");
            string formatedArgs = args != null ? string.Format(@"('{0}')", args.Replace("\\", "\\\\").Replace("'", "\\'")) : "()";
            // Unlike EvaluateScriptAsync, the call is not awaited inside the page and no debug
            // line is logged, so a promise-returning function yields the promise itself.
            string script = string.Format("(()=>{{try{{ return {0}{1};}} catch(e){{console.error(e)}}}})()", methodName, formatedArgs);

            return await WebBrowserBridge?.WebBrowser.EvaluateScriptAsync(script, timeOut);
        }

        /// <summary>
        /// Empty by default; subclasses override it to choose the name under which RegisterToBridge
        /// registers them.
        /// </summary>
        public virtual string HandlerRegisterName => string.Empty;

        public virtual void OnFrameLoadEnd()
        {

        }

        public virtual void OnFrameLoadStart()
        {

        }

        public void RegisterToBridge(IWebBrowserBridge webBrowserBridge)
        {
            webBrowserBridge.EnsureObjectNotNull(nameof(webBrowserBridge));

            // Stored before registration so the script methods can reach the browser once the page
            // starts calling in.
            WebBrowserBridge = webBrowserBridge;
            WebBrowserBridge.RegisterAsyncHandler(this.HandlerRegisterName, this);
        }

        protected async Task Promise(IJavascriptCallback resolve, IJavascriptCallback reject, Func<Task<string>> action)
        {
            try
            {
                if (action != null)
                {
                    // The single string result is wrapped into a one-element argument array for
                    // the resolve callback.
                    var result = await action?.Invoke();

                    await PromiseExecuter(resolve, reject, new object[] { result });
                }
                else
                {
                    // With no action, neither callback is called, so the page's promise stays
                    // pending.
                    _logger.Fatal("There is no action to be executed");
                }
            }
            catch (Exception ex)
            {
                this._logger.Error("An error happened invoking the resolve promise", ex);

                // Any failure of the action reaches the page as serialized JSON with Message and
                // Code.
                await ExecuteRejectCallback(reject, GetExceptionMessage(ex));
            }
        }

        protected async Task Promise(IJavascriptCallback resolve, IJavascriptCallback reject, Func<object[]> action)
        {
            try
            {
                if (action != null)
                {
                    // The returned array becomes the callback's argument list as it is.
                    object[] result = action.Invoke();

                    await PromiseExecuter(resolve, reject, result);
                }
                else
                {
                    _logger.Fatal("There is no action to be executed");
                }
            }
            catch (Exception ex)
            {
                this._logger.Error("An error happened invoking the resolve promise", ex);

                await ExecuteRejectCallback(reject, GetExceptionMessage(ex));
            }
        }

        private async Task PromiseExecuter(IJavascriptCallback resolve, IJavascriptCallback reject, object[] result)
        {
            try
            {
                // When resolve is missing or can no longer run, the result goes to reject instead,
                // so the page still settles.
                if (resolve?.CanExecute ?? false)
                {
                    await resolve?.ExecuteAsync(result);
                }
                else
                {
                    await ExecuteRejectCallback(reject, result);
                }
            }
            catch (Exception ex)
            {
                this._logger.Error("An error happened invoking the resolve promise", ex);

                await ExecuteRejectCallback(reject, GetExceptionMessage(ex));
            }
        }

        private string GetExceptionMessage(Exception ex)
        {
            // Produces e.g. {"Message":"...","Code":null}; Code is filled only for a
            // WorkstationWebException.
            return JsonConvert.SerializeObject(new
            {
                Message = ex.Message,

                // If the exception is a custom exception get the error code
                Code = (ex as WorkstationWebException)?.Code
            });
        }

        private async Task ExecuteRejectCallback(IJavascriptCallback reject, params object[] parms)
        {
            try
            {
                if (reject?.CanExecute ?? false)
                {
                    await reject?.ExecuteAsync(parms);
                }
                else
                {
                    _logger.Fatal("Unexpected error happened! The reject method of promise pattern is missing!");
                }
            }
            catch (Exception ex)
            {
                // Errors from reject are only logged, since there is no further callback to report
                // them to.
                _logger.Error(ex);
            }
        }

        #endregion

        public virtual void OnContextReleased()
        {
            
        }
    }
}
