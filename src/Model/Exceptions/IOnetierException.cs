namespace Workstation.Model.Exceptions
{
    /// <summary>
    /// Error surface exposed by exceptions of this kind, so callers can read the text and the
    /// numeric code without knowing the concrete type.
    /// </summary>
    public interface IOnetierException
    {
        /// <summary>
        /// Human-readable error text. Branch on ErrorCode rather than parsing this string.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Api error code
        /// </summary>
        uint ErrorCode { get; }
    }
}
