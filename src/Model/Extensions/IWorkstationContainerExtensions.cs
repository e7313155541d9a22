/*
 * Keeps container trees up to date. ReplaceChildren swaps a container's children for a new set
 * while carrying over the already loaded children of sub-containers that remain, matched by the
 * unique-id comparer. It raises a children-changed notification only when sub-containers were
 * added or removed. GetChildByNameAndType finds an immediate child by trimmed, case-insensitive
 * name, with an optional filter on object type.
 */
using System.Collections.Generic;
using System.Linq;
using Workstation.Model.Domain;
using Workstation.Model.Enums;
using Workstation.Utils;

namespace Workstation.Model.Extensions
{
    public static class IWorkstationContainerExtensions
    {
        private static WorkstationObjectUniqueComparer _UniqueIdComparer = null;

        private static WorkstationObjectUniqueComparer UniqueIdComparer
        {
            get
            {
                // The comparer is created on first use and then shared by all calls.
                return _UniqueIdComparer ?? (_UniqueIdComparer = new WorkstationObjectUniqueComparer());
            }
        }

        public static void ReplaceChildren(this IWorkstationContainer container, IEnumerable<IWorkstationObject> newChildren)
        {
			// If the new set is the same list instance, the Clear below would also empty
			// newChildren, so the method returns early.
			if (object.ReferenceEquals(container.Children, newChildren))
				return;
				
            if (newChildren.IsEmpty())
            {
                // An empty new set replaces the list instance instead of clearing it, and no
                // notification is raised.
                container.Children = new List<IWorkstationObject>();
                return;
            }

            if (container.Children.IsEmpty())
            {
                container.Children = newChildren.ToList();
                return;
            }


            bool shouldUpdateCompleteTreePropertyChanged = false;
            // cachedChildren is the same list instance as container.Children. That is why all set
            // comparisons run before Clear.
            var cachedChildren = container.Children;

            //Check if we are deleting container objects
            if (cachedChildren.Except(newChildren, UniqueIdComparer).Where(chd => chd is IWorkstationContainer).Count() > 0)
                shouldUpdateCompleteTreePropertyChanged = true;

            //Keep the cached children of the containers that remain
            newChildren.Intersect(cachedChildren, UniqueIdComparer).Where(p => p is IWorkstationContainer).Cast<IWorkstationContainer>()
                .
                ForEach(newChildContainer =>
                {
                    // Matching here uses Id equality, not the comparer. For example, a surviving
                    // folder in newChildren receives the loaded children of its cached twin, so
                    // its subtree is not lost.
                    var cachedChildContainer = cachedChildren.Find(cachedChd => newChildContainer.Id.Equals(cachedChd.Id)) as IWorkstationContainer;
                    newChildContainer.Children = cachedChildContainer.Children; //Passing on the children as it is !!!!
                });


            //Check if we are adding container objects
            if (newChildren.Except(cachedChildren, UniqueIdComparer).Where(chd => chd is IWorkstationContainer).Count() > 0)
                shouldUpdateCompleteTreePropertyChanged = true;


            //Remove the old collection
            container.Children.Clear();

            //Add the new collection
            container.Children.AddRangeSync(newChildren);

            // Only added or removed sub-containers raise this notification. Changes to plain
            // objects rely on Clear and AddRangeSync alone.
            if (shouldUpdateCompleteTreePropertyChanged)
                container.RaiseChildrenPropertyChanged();
        }

        /// <summary>
        /// Will fetch the immediate child that matches the specified arguments.
        /// </summary>
        public static IWorkstationObject GetChildByNameAndType(this IWorkstationContainer container, string name, List<ClientObjectType> objectTypes)
        {
            var children = container.Children;

            // A null or empty name returns null without searching.
            if (children == null || children.Count() == 0 || name.IsNullOrEmpty())
                return null;

            System.Predicate<IWorkstationObject> compareLogic;
            // A null type list matches any type, while an empty list matches none. Find returns
            // the first match in list order.
            if (objectTypes != null)
                compareLogic = new System.Predicate<IWorkstationObject>(c => string.Compare(c.Name.Trim(), name.Trim(), true) == 0 && objectTypes.Contains(c.WorkstationObjectType));
            else
                compareLogic = new System.Predicate<IWorkstationObject>(c => string.Compare(c.Name.Trim(), name.Trim(), true) == 0);


            return children.Find(compareLogic);
        }
    }
}
