/*
 * Wraps List<T>.AddRange and Clear in a lock on the list's ICollection.SyncRoot, so these writes
 * serialize only with other code that locks the same root.
 */
using System.Collections;
using System.Collections.Generic;

namespace Workstation.Utils
{
    public static class ListExtensions
    {
        public static void AddRangeSync<T>(this List<T> list, IEnumerable<T> collection)
        {
            lock (((ICollection)list).SyncRoot)
            {
                list.AddRange(collection);
            }
        }

        public static void ClearSync<T>(this List<T> list)
        {
            lock (((ICollection)list).SyncRoot)
            {
                list.Clear();
            }
        }        
    }
}
