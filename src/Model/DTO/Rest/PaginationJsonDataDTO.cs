namespace Workstation.Model.DTO.Rest
{
    /// <summary>
    /// Json data DTO object with additional data for pagination browsing
    /// </summary>
    public class PaginationJsonDataDTO : IPaginationJsonDataDTO
    {
        /// <summary>
        /// Size of full collection
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        public string Data { get; set; }
    }
}
