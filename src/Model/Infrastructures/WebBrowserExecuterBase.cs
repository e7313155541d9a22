using CefSharp;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Workstation.Model.Infrastructures
{
    /// <summary>
    /// Calls functions on a hosted JavaScript object in the browser. WebBrowser must be set before
    /// any call, because every call uses it without a null check.
    /// </summary>
    public class WebBrowserExecuterBase : IWebBrowserExecuter
    {
        /// <summary>
        /// This string should be kept as it is because it is used in javascript.
        /// </summary>
        private const string SCOPE_REFERENCE_FORMAT = "{0}.{1}";

        /// <summary>
        /// Hosted js object instance name.
        /// </summary>
        private string _jsInstanceName = string.Empty;

        /// <summary>
        /// Hosted js object instance name.
        /// </summary>
        public string JSInstanceName
        {
            get
            {
                return _jsInstanceName;
            }
            set
            {
                _jsInstanceName = value;
            }
        }

        /// <summary>
        /// Browser instance in which the hosted api is instantiated.
        /// </summary>
        private IWebBrowser _webBrowser;
        public IWebBrowser WebBrowser
        {
            protected get
            {
                return _webBrowser;
            }
            set
            {
                _webBrowser = value;
            }
        }

        /// <summary>
        /// Gets the valid javascript'ed method name scoped by the instance names
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        protected string GetScriptWithScope(string methodName)
        {
            // With no instance name the method is called as a global. Otherwise it is scoped, e.g.
            // "api" and "load" give "api.load".
            if (string.IsNullOrEmpty(JSInstanceName))
            {
                return methodName;
            }
            return string.Format(SCOPE_REFERENCE_FORMAT, JSInstanceName, methodName);
        }

        /// <summary>
        /// This method is responsible for invoking function in javascript, execute it and wont return javascript result.
        /// 
        /// for invoking function without wait
        /// </summary>
        protected void ExecuteMethodAsync(string methodName, params object[] args)
        {
            var script = GetScriptWithScope(methodName);
            
            // Nothing is awaited or returned, so script errors never reach the caller.
            _webBrowser.ExecuteScriptAsync(script, args);
        }

        /// <summary>
        /// This method is responsible for invoking function in javascript, evaluate it and return the javascript result.
        /// </summary>
        protected async Task<object> EvaluateMethodAsync(string methodName, params object[] args)
        {
            var script = GetScriptWithScope(methodName);
            var response = await _webBrowser.EvaluateScriptAsync(script, args);
            if (response.Success)
            {
                return response.Result;
            }
            // A failed evaluation is raised as a plain Exception that carries only the browser's
            // message.
            throw new Exception(response.Message);
        }

        /// <summary>
        /// This method is responsible for invoking function in javascript, evaluate it and return the javascript result deserialized from json.
        /// </summary>
        protected async Task<T> EvaluateMethodAsync<T>(string methodName, params object[] args)
        {
            var script = GetScriptWithScope(methodName);
            string jsonResult = string.Empty;

            var response = await _webBrowser.EvaluateScriptAsync(script, args);
            if (response.Success)
            {
                // The JavaScript function must return a JSON string. Any other result type becomes
                // null here.
                jsonResult = response.Result as string;
                return JsonConvert.DeserializeObject<T>(jsonResult);
            }
            throw new Exception(response.Message);
        }

        /// <summary>
        /// The method is responsible for executing javascript code. The script is not awaited and no return will be handled.
        /// </summary>
        /// <param name="script"></param>
        protected void EvaluateMethodAsync(string script)
        {
            // This overload runs the whole script as given, not scoped by JSInstanceName. The task
            // is dropped, so its result and errors are lost.
            _webBrowser.EvaluateScriptAsync(script);
        }
    }

}
