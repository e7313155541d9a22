/*
 * Helpers for ObservableCollection<T> that add, insert and reorder items one at a time, so
 * observers receive one change notification per item instead of a single reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Workstation.Utils
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        public static void AddRange<T>(this ObservableCollection<T> observableCollection, IEnumerable<T> newItems)
        {
            if (newItems == null)
            {
                throw new ArgumentNullException("newItems");
            }

            foreach (var item in newItems)
            {
                observableCollection.Add(item);
            }
        }

        public static void InsertRange<T>(this ObservableCollection<T> observableCollection, int index, IEnumerable<T> newItems)
        {
            if (newItems == null)
            {
                throw new ArgumentNullException("newItems");
            }

            foreach (var item in newItems)
            {
                // The index moves forward after each insert so the new items keep their order:
                // inserting [a,b] at 1 into [x,y] gives [x,a,b,y].
                observableCollection.Insert(index++, item);
            }
        }

        /// <summary>
        /// Sorts in place with Move, keeping the same instance and its bindings: [c,a,b] moves a
        /// from 1 to 0 giving [a,c,b], then b from 2 to 1 giving [a,b,c].
        /// </summary>
        public static void Sort<TSource, TKey>(this ObservableCollection<TSource> collection, Func<TSource, TKey> keySelector)
        {
            List<TSource> sorted = collection.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count(); i++)
            {
                collection.Move(collection.IndexOf(sorted[i]), i);
            }
        }
    }
}
