/*
 * Wraps tasks with busy-indicator signalling, fire-and-forget fault reporting, waiting alongside
 * parallel tasks, and exception enrichment. The RunModal overloads either send ShowBusy and
 * HideBusy window actions over a messenger under a token, or hold a ShowBusy scope that toggles an
 * IDossierEditor. The combined overload stacks both kinds. RunAsyncNoAwait and RunParallel report
 * faults through ExecuteExceptionCallBack, which unwraps AggregateExceptions before calling the
 * optional callback.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Workstation.Model.DTO;
using Workstation.Model.Extensions;
using Workstation.Utils;
using Workstation.View.Services;
using Workstation.ViewModel.Classes;
using Workstation_Integration;

namespace Workstation.ViewModel.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<T> RunModal<T>(this Task<T> task, object messengerToken, IMessenger localMessenger = null)
        {
            // Without an explicit messenger, the messages go to the default messenger.
            localMessenger = localMessenger ?? Messenger.Default;

            // This generic overload sends through WorkstationDispatcher.Invoke, while the
            // non-generic one sends on the calling thread.
            WorkstationDispatcher.Invoke(() => { localMessenger.Send(new GenericMessage<WindowActions>(WindowActions.ShowBusy), messengerToken); });
            try
            {
                var result = await task;
                return result;
            }
            finally
            {
                // Because this runs in finally, HideBusy is sent even when the task faults or is
                // cancelled, and the exception still reaches the caller.
                WorkstationDispatcher.Invoke(() => { localMessenger.Send(new GenericMessage<WindowActions>(WindowActions.HideBusy), messengerToken); });
            }
        }

        public static async Task RunModal(this Task task, object messengerToken, IMessenger localMessenger = null)
        {
            localMessenger = localMessenger ?? Messenger.Default;

            localMessenger.Send<GenericMessage<WindowActions>>(
                                                                new GenericMessage<WindowActions>(WindowActions.ShowBusy),
                                                                messengerToken
                                                              );
            try
            {
                await task;
            }
            finally
            {
                localMessenger.Send<GenericMessage<WindowActions>>(
                                                                    new GenericMessage<WindowActions>(WindowActions.HideBusy),
                                                                    messengerToken
                                                                  );
            }
        }

        /// <summary>Runs the busy operation from the editor.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="task">The task.</param>
        /// <param name="editor">The editor.</param>
        /// <param name="windowId"></param>
        /// <returns></returns>
        public static async Task<T> RunModal<T>(this Task<T> task, IDossierEditor editor, string windowId)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            // The ShowBusy object lives across the await and is disposed when the using block
            // ends, whether or not the task faults.
            using (new ShowBusy(windowId, isBusy => editor.ShowBusy(isBusy)))
            {
                var result = await task;
                return result;
            }
        }

        /// <summary>
        /// With no editor, only the messenger indicator is used. Otherwise the editor wrapper is
        /// created first and then wrapped by the messenger one, and messengerToken also serves as
        /// the editor's window id.
        /// </summary>
        public static async Task RunModal(this Task task, string messengerToken, IDossierEditor editor, IMessenger localMessenger = null)
        {
            if (editor == null)
            {
                await task.RunModal(messengerToken, localMessenger);
            }
            else
            {
                await (task.RunModal(editor, messengerToken)).RunModal(messengerToken, localMessenger);
            }
        }

        /// <summary>Runs the busy operation from the editor.</summary>
        /// <param name="task">The task.</param>
        /// <param name="editor">The editor.</param>
        /// <param name="windowId"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">editor</exception>
        public static async Task RunModal(this Task task, IDossierEditor editor, string windowId)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            using (new ShowBusy(windowId, isBusy => editor.ShowBusy(isBusy)))
            {
                await task;
            }
        }

        public static void RunAsyncNoAwait(this Task task, Action<Exception> exceptionsCallBack = null)
        {
            // The continuation runs only when the task faults, so success or cancellation triggers
            // nothing. Without a callback, the exception is read but then dropped.
            task.ContinueWith(t => ExecuteExceptionCallBack(t.Exception, exceptionsCallBack),
                                TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void RunAsyncNoAwait<T>(this Task<T> task, Action<Exception> exceptionsCallBack = null)
        {
            task.ContinueWith(t => ExecuteExceptionCallBack(t.Exception, exceptionsCallBack), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>   Runs the task alongside other tasks in parallel. </summary>
        /// <typeparam name="T">    Generic type parameter. </typeparam>
        /// <param name="task">     The task. </param>
        /// <param name="parallelTasks">    List of parallel tasks. </param>
        /// <param name="exceptionsCallBack">    Callback run when the task or any of the parallel tasks faults. </param>
        /// <returns>   The result of the task once it has completed. </returns>
        /// <exception cref="ArgumentNullException">parallelTasks</exception>
        public static async Task<T> RunParallel<T>(this Task<T> task, System.Collections.Generic.IEnumerable<Task> parallelTasks,
                                                    Action<Exception> exceptionsCallBack = null)
        {
            // Count() enumerates the sequence, and an empty sequence throws ArgumentNullException
            // just as null does.
            if (parallelTasks == null || parallelTasks.Count() == 0)
            {
                throw new ArgumentNullException("parallelTasks");
            }

            T result = default(T);
            // Result is written into a captured local, so it stays default(T) if the awaited task
            // faults or is cancelled.
            var mainTask = Task.Run(async () =>
                                    {
                                        result = await task;
                                        return result;
                                    }
                                   );

            var taskList = new System.Collections.Generic.List<Task> { mainTask };
            foreach (var runningTask in parallelTasks)
            {
                // Each parallel task is replaced by a faults-only continuation. When a parallel
                // task succeeds, that continuation is cancelled and still counts as completed for
                // WhenAny.
                taskList.Add(runningTask.ContinueWith(t => ExecuteExceptionCallBack(t.Exception, exceptionsCallBack),
                                    TaskContinuationOptions.OnlyOnFaulted));
            }

            // The loop removes each finished non-main task until mainTask wins. If two parallel
            // tasks end before the main one, it runs three times. Parallel tasks still running at
            // that point are not awaited.
            while (true)
            {
                var completedTask = await Task.WhenAny(taskList);
                if (completedTask == mainTask)
                {
                    break;
                }

                taskList.Remove(completedTask);
            }

            // A faulted main task does not throw here; its exception goes to the callback and
            // default(T) is returned. A cancelled main task also returns default(T), with no
            // callback.
            if (mainTask.Status == TaskStatus.Faulted)
            {
                ExecuteExceptionCallBack(mainTask.Exception, exceptionsCallBack);
            }

            return result;
        }

        /// <summary>   Adds the environment and project details to an exception thrown by the task. </summary>
        /// <param name="task">         The task. </param>
        /// <param name="envDTO">       The environment dto. </param>
        /// <param name="projectDTO">   The project dto. </param>
        /// <returns>   The result of the task. </returns>
        public static async Task<T> AddExceptionDetails<T>(this Task<T> task, EnvironmentDTO envDTO, ProjectDTO projectDTO)
        {
            try
            {
                var result = await task;
                return result;
            }
            catch (Exception ex)
            {
                // The exception is given the environment and project details and then rethrown
                // with `throw;`, which keeps its original stack trace.
                ex.AddExceptionDetails(envDTO, projectDTO);
                throw;
            }
        }

        private static void ExecuteExceptionCallBack(Exception ex, Action<Exception> exceptionsCallBack)
        {
            if (ex != null)
            {
                // Unwrapping follows only the first inner exception. For example, an aggregate
                // inside an aggregate around an IOException yields the IOException, and any
                // sibling inner exceptions are dropped.
                while (ex is AggregateException && ex.InnerException != null)
                {
                    ex = ex.InnerException;
                }

                if (exceptionsCallBack != null)
                {
                    exceptionsCallBack(ex);
                }
            }
        }
    }
}
