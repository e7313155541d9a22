/*
 * Supplies cancellation tokens where asking for a new one cancels the one handed out before, so
 * only the latest request's work keeps running. It also makes standalone timeout tokens. The
 * public token property reads the private source property, which cancels the stored source, logs
 * if that source was already disposed, then stores and returns a fresh one.
 */
using System;
using System.Threading;
using Common.Logging;

namespace Workstation.ViewModel.Services
{
    public class CancellationTokenHelper : IDisposable
    {
        private static ILog _logger;
        private CancellationTokenSource _cancellationTokenSource;

        public CancellationTokenHelper()
        {
            _logger = LogManager.GetLogger(GetType().FullName);
        }

        /// <summary>
        /// Cancel(true) lets the first exception thrown by a registered callback propagate out of
        /// this getter. Only ObjectDisposedException is caught.
        /// </summary>
        private CancellationTokenSource MutexCancellationTokenSource
        {
            get
            {
                if (_cancellationTokenSource != null)
                {
                    try
                    {
                        _cancellationTokenSource.Cancel(true);
                    }
                    catch (ObjectDisposedException e)
                    {
                        _logger.Debug("Cancel failed while token source is disposed", e);
                    }
                }
                _cancellationTokenSource = new CancellationTokenSource();
                return _cancellationTokenSource;

            }
        }
        public CancellationToken MutexCancellationToken => MutexCancellationTokenSource.Token;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenSource?.Dispose();
                MutexCancellationTokenSource?.Dispose();
            }
        }

        public static CancellationToken GetTimeOutToken(int timeout)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // The timeout is in seconds: 5 becomes CancelAfter(5000) milliseconds.
            cancellationTokenSource.CancelAfter(timeout * 1000);
            return cancellationTokenSource.Token;
        }
    }
}
