using System.Collections.Generic;

namespace Workstation.Model.DTO.Rest
{
    /// <summary>
    /// Standard pagination result for object collection with total number of items
    /// </summary>
    /// <typeparam name="DTOObject">type of DTO object to wrap by pagination</typeparam>
    public class PaginationResult<DTOObject>
    {
        /// <summary>
        /// Full collection with Jobs in Pagination
        /// </summary>
        public IEnumerable<DTOObject> Result { get; set; }

        /// <summary>
        /// Number of total items in collection
        /// </summary>
        public System.Int32 TotalItems { get; set; }
    }
}
