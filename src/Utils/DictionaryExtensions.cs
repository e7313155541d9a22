/*
 * Wraps Dictionary writes in a lock on the dictionary's ICollection.SyncRoot, so writes made
 * through these helpers serialize with each other but not with code that skips them. Adds
 * overwrite existing keys instead of throwing, and a string dictionary can be copied into a WPF
 * ResourceDictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Workstation.Utils
{
    public static class DictionaryExtensions
    {
        public static void AddRangeSync<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> collection)
        {
            lock (((ICollection)dictionary).SyncRoot)
            {
                if (collection == null)
                {
                    return;
                }
                // Indexer assignment means a key repeated in the collection, or already present,
                // ends with the last value instead of throwing.
                collection.ForEach(p => { dictionary[p.Key] = p.Value; });
            }
        }

        public static void AddSync<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, KeyValuePair<TKey, TValue> keyValuePair)
        {
            lock (((ICollection)dictionary).SyncRoot)
            {
                dictionary[keyValuePair.Key] = keyValuePair.Value;
            }
        }

        public static void RemoveAllSync<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, IEnumerable<TKey> keyCollection = null)
        {
            lock (((ICollection)dictionary).SyncRoot)
            {
                // A null key list clears the whole dictionary rather than removing nothing.
                if (keyCollection == null)
                {
                    dictionary.Clear();
                    return;
                }
                keyCollection.ForEach(p => { dictionary.Remove(p); });
            }
        }

        public static void RemoveAllSync<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            lock (((ICollection)dictionary).SyncRoot)
            {
                // Matching keys are copied into a list first, because removing entries while Where
                // is still enumerating the dictionary would invalidate the enumerator.
                dictionary.Where(predicate).Select(p => p.Key).ToList().ForEach(p => { dictionary.Remove(p); });
            }
        }

        public static void RemoveSync<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey keyToRemove)
        {
            lock (((ICollection)dictionary).SyncRoot)
            {
                dictionary.Remove(keyToRemove);
            }
        }

        public static ResourceDictionary ToResourceDictionary(this Dictionary<string, string> dict)
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            if (dict != null)
            {
                // Copies entries without taking the source dictionary's lock.
                dict.ForEach(d => resourceDictionary.Add(d.Key, d.Value));
            }
            return resourceDictionary;
        }
    }
}
