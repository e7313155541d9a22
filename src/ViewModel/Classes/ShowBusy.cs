/*
 * Reference-counts busy indicators per ID in a shared static dictionary. Each construction reports
 * busy through the callback and increments the count for its ID. Disposal decrements the count and
 * reports not busy only once it reaches zero, so overlapping instances with one ID keep the
 * indicator on until the last is disposed.
 */
using System;
using System.Collections.Generic;

namespace Workstation.ViewModel.Classes
{
    public class ShowBusy : IDisposable
    {
        public static Dictionary<string, int> _callCount = new Dictionary<string, int>();
        private Action<bool> _onStatusChange;
        private bool disposedValue;
        private string _id = string.Empty;


        public ShowBusy(string id, Action<bool> onStatusChange)
        {
            _onStatusChange = onStatusChange;
            _onStatusChange.Invoke(true);
            _id = id;
            //remember the count
            lock (_callCount)
            {
                _count++;
            }
            
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose of the same instance does nothing, so one instance never decrements
            // twice.
            if(!disposedValue)
            {
                lock (_callCount)
                {
                    _count--;
                    if (_count <= 0)
                    {
                        _onStatusChange.Invoke(false);
                        _count = 0;
                    }
                }
                disposedValue = true;
            }
        }
        /// <summary>
        /// Reading an unknown ID creates its entry at 0. Dispose clamps a count below zero back to
        /// 0.
        /// </summary>
        private int _count
        {
            get
            {
                if(!_callCount.ContainsKey(_id))
                    _callCount[_id]=0;

                return _callCount[_id];
            }
            set
            {
                _callCount[_id] = value;
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
