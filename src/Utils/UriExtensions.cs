/*
 * Tests whether a URI answers: a file URI by checking that the local file exists, any other by
 * sending a request and counting a response without an exception as reachable.
 */
using System;
using System.IO;
using System.Net;

namespace Workstation.Utils
{
    public static class UriExtensions
    {
        public static bool IsConnectible(this Uri uri)
        {
            if(uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            if(uri.IsFile)
            {
                return File.Exists(uri.LocalPath);
            }
            
            try
            {
                HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;
                request.AllowAutoRedirect = false;  // find out if this site is up and don't follow a redirector
                // With redirects off, a 3xx answer comes back as a response and counts as
                // reachable; error statuses throw and give false.
                using (request.GetResponse())
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
