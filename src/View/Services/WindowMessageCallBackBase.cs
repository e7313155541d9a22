/*
 * Base for window messages that report back through a delegate, with an optional error delegate
 * and a per-instance GUID id. Subclasses call Execute or InvokeError with an argument array, which
 * DynamicInvoke passes to the stored delegate.
 */
using System;

namespace Workstation.View.Services
{
    public abstract class WindowMessageCallBackBase
    {
        protected Delegate _callback;

        protected Delegate _errorCallback;

        /// <summary>
        /// Leaves _callback null, so a later Execute returns null without calling anything.
        /// </summary>
        protected WindowMessageCallBackBase()
        {
            Id = Guid.NewGuid().ToString();
        }

        public WindowMessageCallBackBase(Delegate callback)
        {
            if (callback != null)
            {
                Id = Guid.NewGuid().ToString();
                _callback = callback;
            }
            else
            {
                // A null callback is refused at construction, so the id is only set for valid
                // messages.
                throw new ArgumentNullException("callback", "Callback may not be null");
            }
        }

        /// <summary>
        /// Both delegates are required; the callback is checked first by the chained constructor.
        /// </summary>
        public WindowMessageCallBackBase(Delegate callback, Delegate errorCallback) : this(callback)
        {
            if (errorCallback != null)
            {
                _errorCallback = errorCallback;
            }
            else
            {
                throw new ArgumentNullException("errorCallback", "Error Callback may not be null");
            }
        }

        public string Id { get; private set; }

        protected object Execute(params object[] arguments)
        {
            // Arguments must match the delegate's parameter count and types, or DynamicInvoke
            // throws. An exception inside the callback arrives wrapped in
            // TargetInvocationException.
            return _callback?.DynamicInvoke(arguments);
        }

        protected object InvokeError(params object[] arguments)
        {
            // Returns null when no error delegate was given.
            return _errorCallback?.DynamicInvoke(arguments);
        }
    }
}
