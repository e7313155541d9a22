/*
 * Sequence helpers that treat null sequences as empty, test whether workstation objects share one
 * environment, and split a sequence into runs of adjacent items that satisfy a pairwise condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Extensions;

namespace Workstation.Utils
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // A null sequence is skipped silently, whereas a null action throws.
            if (enumerable != null)
            {
                foreach (T item in enumerable)
                {
                    action.Invoke(item);
                }
            }
        }

        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }

        public static bool AreWithinSameEnvironment(this IEnumerable<IWorkstationObject> objects)
        {
            // Objects without an environment or with an empty id are ignored, so a set in which
            // only one object has an environment still counts as one environment, while a set with
            // no ids returns false.
            var uniqueEnvironmentIds = objects.Select(p => p.GetEnvironment()?.Id).Where(id => !string.IsNullOrEmpty(id)).Distinct();

            return uniqueEnvironmentIds != null && uniqueEnvironmentIds.Count() == 1;
        }

        /// <summary>
        /// Starts a new run whenever condition(previous, current) is false: for 1,2,3,5,6 with b ==
        /// a + 1 it yields [1,2,3] and [5,6]. An empty sequence throws from First once enumeration
        /// begins.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GroupWhile<T>(this IEnumerable<T> sequence, Func<T, T, bool> condition)
        {
            T prev = sequence.First();
            List<T> list = new List<T> { prev };
            foreach (T item in sequence.Skip(1))
            {
                if (!condition(prev, item))
                {
                    yield return list;
                    list = new List<T>();
                }
                list.Add(item);
                prev = item;
            }

            yield return list;
        }
    }
}
