/*
 * Produces independent copies of HttpContent so that a request body can be sent again. The untyped
 * Clone looks up the content's exact runtime type in a table and forwards it to a typed overload.
 * Each typed overload reads the whole source body into memory, builds new content of the matching
 * kind, and copies the headers through CloneHeader. Multipart content is rebuilt with the source
 * boundary, and each part goes back through the same table, so nested multipart content is cloned
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Workstation.Utils.Extensions
{
    public static class HttpContentExtensions
    {
        // duplicating http requests to be able to resend them
        // supported HttpContent types, to be extended if needed
        private static Dictionary<Type, Func<HttpContent, Task<HttpContent>>> _cloneDelegators = new Dictionary<Type, Func<HttpContent, Task<HttpContent>>>
        {
            { typeof(MultipartContent), async (source) => await Clone(source as MultipartContent) },
            { typeof(MultipartFormDataContent), async (source) => await Clone(source as MultipartFormDataContent) },
            { typeof(StreamContent), async (source) => await Clone(source as StreamContent) },
            { typeof(ByteArrayContent), async (source) => await Clone(source as ByteArrayContent) },
            { typeof(StringContent), async (source) => await Clone(source as StringContent) },
            { typeof(FormUrlEncodedContent), async (source) => await Clone(source as ByteArrayContent) }
        };

        /// <summary>
        /// Returns null for null input and for any type missing from the table, so an unlisted type
        /// gives null rather than an exception.
        /// </summary>
        public static async Task<HttpContent> Clone(this HttpContent content)
        {
            if (content == null)
            {
                return null;
            }

            Type t = content.GetType();
            if (_cloneDelegators.ContainsKey(t))
            {
                return await _cloneDelegators[t](content);
            }
            return null;
        }

        public static async Task<StreamContent> Clone(this StreamContent content)
        {
            // The whole source body is buffered here. The stream is not disposed because the
            // returned StreamContent reads from it and disposes it along with itself.
            MemoryStream ms = new MemoryStream();
            await content.CopyToAsync(ms);
            // Rewinds the stream, because the copy left its position at the end and the clone
            // would otherwise read an empty body.
            ms.Position = 0;
            StreamContent clone = new StreamContent(ms);
            CloneHeader(content.Headers, clone.Headers);

            return clone;
        }

        public static async Task<ByteArrayContent> Clone(this ByteArrayContent content)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                await content.CopyToAsync(ms);
                // ToArray copies the buffer out, so disposing the stream when the using block ends
                // leaves the clone intact.
                ByteArrayContent clone = new ByteArrayContent(ms.ToArray());
                CloneHeader(content.Headers, clone.Headers);

                return clone;
            }
        }

        /// <summary>
        /// Clone StringContent
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<StringContent> Clone(this StringContent content)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                await content.CopyToAsync(ms);
                // Rewinds the stream so the reader starts at the first byte of the copied body.
                ms.Position = 0;
                using (StreamReader reader = new StreamReader(ms))
                {
                    // The StringContent constructor sets its own text/plain Content-Type, and
                    // CloneHeader then replaces it with the source's ContentType.
                    StringContent clone = new StringContent(reader.ReadToEnd());
                    CloneHeader(content.Headers, clone.Headers);
                    return clone;
                }
            }
        }

        /// <summary>
        /// ContentDisposition and ContentType are assigned outright first. Every other header is
        /// added only when the clone does not already hold it, so values set by the new content's
        /// constructor are kept and no header is doubled. TryAddWithoutValidation copies the values
        /// as they are, without parsing them.
        /// </summary>
        private static void CloneHeader(HttpContentHeaders sourceHeader, HttpContentHeaders cloneHeader)
        {
            cloneHeader.ContentDisposition = sourceHeader.ContentDisposition;
            cloneHeader.ContentType = sourceHeader.ContentType;
            foreach (var header in sourceHeader)
            {
                if (!cloneHeader.Contains(header.Key))
                {
                    cloneHeader.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// Clone MultipartFormData content
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<MultipartFormDataContent> Clone(this MultipartFormDataContent content)
        {
            string boundary = GetBoundary(content);
            // When the source has no boundary, the clone gets a freshly generated one.
            return await Clone(content, boundary == null ? new MultipartFormDataContent() : new MultipartFormDataContent(boundary));
        }

        /// <summary>
        /// Reads the boundary parameter of Content-Type case-insensitively and strips surrounding
        /// quotes; for example, multipart/form-data; boundary="abc" yields abc. Returns null when
        /// the content, the header or the parameter is missing.
        /// </summary>
        private static string GetBoundary(MultipartContent content)
        {
            return content?.Headers.ContentType?.Parameters
                .FirstOrDefault(p => string.Equals(p.Name, "boundary", StringComparison.OrdinalIgnoreCase))?.Value?.Trim('"');
        }

        /// <summary>
        /// Copies the headers first, then clones each part through the table and adds the parts in
        /// their original order. Form-data part names travel in each part's own Content-Disposition
        /// header, which the part's clone copies. A part whose type has no table entry comes back
        /// null, and Add throws on null.
        /// </summary>
        private static async Task<T> Clone<T>(T source, T clone) where T : MultipartContent
        {
            if (source == null)
            {
                return null;
            }

            CloneHeader(source.Headers, clone.Headers);
            foreach (var item in source)
            {
                clone.Add(await Clone(item));
            }

            return clone;
        }

        /// <summary>
        /// Clone MultipartContent
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<MultipartContent> Clone(this MultipartContent content)
        {
            string boundary = GetBoundary(content);
            // The boundary constructor needs a subtype and is given mixed. The Content-Type header
            // that CloneHeader copies from the source afterwards restores the source's own
            // subtype.
            return await Clone(content, boundary == null ? new MultipartContent() : new MultipartContent("mixed", boundary));
        }

        public static string GetMediaType(this HttpContent httpContent)
        {
            // Gives only the media type without parameters, so application/json; charset=utf-8
            // yields application/json. Returns null when any link in the chain is missing.
            return httpContent?.Headers?.ContentType?.MediaType;
        }
    }
}
