/*
 * Three-way REST outcome; the zero value, and so the default, is Error.
 */
namespace Workstation.Model.Services.Rest
{
    public enum RestStatus
    {
        Canceled = -1,

        Error = 0,

        Success = 1,
    }
}
