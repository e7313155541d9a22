/*
 * Pairs a sort field with a direction and gives the pair value equality, so two instances with the
 * same field and direction compare equal and hash alike.
 */
using Workstation.ViewModel.Enums;

namespace Workstation.ViewModel.Classes
{
    public class SortByOrder
    {
        public SortByOrder(SortBy sort, bool isAscending)
        { 
            Sort = sort;
            IsAscending = isAscending;
        }
        
        public SortBy Sort { get; set; }

        public bool IsAscending { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as SortByOrder;

            if (other == null)
            {
                return false;
            }

            if (other.Sort != Sort || other.IsAscending != IsAscending)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the sort's hash with a constant and shifts it one bit left before XORing
                // in the direction, so both fields affect the result and equal pairs always
                // produce equal hashes.
                return ((1 << 1) ^ Sort.GetHashCode()) << 1 ^ IsAscending.GetHashCode();
            }
        }
    }
}
