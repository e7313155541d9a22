/*
 * Fetches a URL's body asynchronously, as raw bytes or as text, with no cancellation token.
 */
using System;
using System.Threading.Tasks;

namespace Workstation.Model.Services
{
    public interface IHttpService
    {
        Task<byte[]> GetBinaryArrayAsync(Uri url);
        Task<string> GetTextAsync(Uri url);
    }
}
