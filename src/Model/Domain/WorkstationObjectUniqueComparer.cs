using System.Collections.Generic;

namespace Workstation.Model.Domain
{
    /// <summary>
    /// This comparer is to compare if 2 objects are the same based on their UniqueIds
    /// </summary>
    public class WorkstationObjectUniqueComparer : IEqualityComparer<IWorkstationObject>
    {
        public bool Equals(IWorkstationObject x, IWorkstationObject y)
        {
            // Two nulls are equal, and so are two objects that both have a null UniqueId.
            return x?.UniqueId == y?.UniqueId;
        }

        public int GetHashCode(IWorkstationObject obj)
        {
            // Null objects and null ids both hash to 1, which matches Equals treating them as
            // equal.
            return obj == null ? 1 : (obj.UniqueId?.GetHashCode() ?? 1);
        }

    }
}
