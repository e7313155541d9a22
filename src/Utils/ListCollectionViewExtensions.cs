/*
 * Adds and removes items through a WPF ListCollectionView while keeping the view in step with its
 * source. Pending adds or edits are committed first, because the view does not allow Remove during
 * those transactions. When the source is a List<T>, the list is changed directly and the view
 * refreshed; for other sources the view's own add and remove calls are used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace Workstation.Utils
{
    public static class ListCollectionViewExtensions
    {
        /// <summary>
        /// Commits any pending add or edit, then removes the given items from the collection view
        /// </summary>  
        /// <typeparam name="T"></typeparam>
        /// <param name="collectionView"></param>
        /// <param name="removeList"></param>
        public static void RemoveItems<T>(this ListCollectionView collectionView, IEnumerable<T> removeList) 
        {
            if (collectionView.IsAddingNew)
            {
                collectionView.CommitNew();
            }

            if (collectionView.IsEditingItem)
            {
                collectionView.CommitEdit();
            }

            // Snapshotting removeList lets callers pass a lazy query over this view's items;
            // otherwise each Remove would change what the query is still enumerating.
            List<T> removingList = new List<T>(removeList.Count());
            removingList.AddRange(removeList);

            removingList.ForEach(item => collectionView.Remove(item));
        }

        public static int RemoveAll<T>(this ListCollectionView collectionView, Predicate<T> match) 
        {
            if (collectionView.IsAddingNew)
            {
                collectionView.CommitNew();
            }

            if (collectionView.IsEditingItem)
            {
                collectionView.CommitEdit();
            }

            // A List<T> source is edited directly, and the count returned is the one
            // List.RemoveAll reports.
            var sourceList = collectionView.SourceCollection as List<T>;
            if(sourceList != null)
            {
                int removeCount = sourceList.RemoveAll(match);
                collectionView.Refresh();
                return removeCount;
            }

            // Matches come from SourceCollection, so items hidden by the view's filter are removed
            // too.
            List<T> removingList = collectionView.SourceCollection.Cast<T>().Where(p => { return match(p); }).ToList();
            RemoveItems(collectionView, removingList);
            return removingList.Count();
        }

        public static void AddItems<T>(this ListCollectionView collectionView, IEnumerable<T> newItems) 
        {
            // The placeholder position is set to None at the end whatever it was before the call.
            collectionView.NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtBeginning;

            // Just a workaround for WPF bug that AddNewItem doesn't work if the SourceCollection is a list            
            var sourceList = collectionView.SourceCollection as List<T>;
            if (sourceList != null)
            {
                // AddRangeSync locks the list's SyncRoot; Refresh then rebuilds the view so the
                // new items appear.
                sourceList.AddRangeSync(newItems);
                collectionView.Refresh();
            }
            else
            {
                newItems.ForEach(item => collectionView.AddNewItem(item));
                collectionView.CommitNew();
            }

            collectionView.NewItemPlaceholderPosition = NewItemPlaceholderPosition.None;
        }

        /// <summary>
        /// Adds one item as an add-new transaction committed at once, with the same placeholder
        /// handling as AddItems but always through the view, even for a List&lt;T&gt; source.
        /// </summary>
        public static void AddItem<T>(this ListCollectionView collectionView, T newItem) 
        {
            collectionView.NewItemPlaceholderPosition = NewItemPlaceholderPosition.AtBeginning;
            collectionView.AddNewItem(newItem);
            collectionView.CommitNew();
            collectionView.NewItemPlaceholderPosition = NewItemPlaceholderPosition.None;
        }
    }
}
