using System;
using System.Security.Principal;
using System.Threading;

namespace Workstation.View.Utils
{
    /// <summary>
    /// One running instance per Windows user: the first process creates and owns a named mutex
    /// whose name carries the user's SID; a later process of the same user finds it taken.
    /// </summary>
    public class SingleInstanceHelper : ISingleInstanceHelper
    {
        private Mutex _instanceMutex;
        private bool _isOnlyInstance;

        /// <summary>
        /// The mutex is created on the first call; later calls return the same answer.
        /// </summary>
        public Boolean isThisTheOnlyInstanceRunning()
        {
            if (_instanceMutex == null)
            {
                string mutexName = string.Format("Global\\EVRELORWorkstationInstanceMutexFor{0}", WindowsIdentity.GetCurrent().User?.Value ?? Environment.UserName);
                _instanceMutex = new Mutex(true, mutexName, out _isOnlyInstance);
            }
            return _isOnlyInstance;
        }

        public void CleanUp()
        {
            if (_instanceMutex == null)
            {
                return;
            }
            if (_isOnlyInstance)
            {
                _instanceMutex.ReleaseMutex();
            }
            _instanceMutex.Dispose();
            _instanceMutex = null;
        }
    }
}
