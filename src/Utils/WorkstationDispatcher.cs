/*
 * Runs an action on the WPF application's dispatcher at Normal priority, either waiting for it to
 * finish or queuing it. Without a current Application, as in unit tests, the action runs at once
 * on the calling thread, so queuing becomes synchronous there.
 */
using System;
using System.Windows;

namespace Workstation.Utils
{
    public static class WorkstationDispatcher
    {
        public static void Invoke(Action action) 
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null)
            {
                action.Invoke();
                return;
            }

            // Runs the action directly when called on the dispatcher thread, and exceptions from
            // the action reach the caller.
            dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }

        public static void BeginInvoke(Action action) 
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var dispatcher = Application.Current?.Dispatcher;

            if (dispatcher == null)
            {
                action.Invoke();
                return;
            }

            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }
    }
}
