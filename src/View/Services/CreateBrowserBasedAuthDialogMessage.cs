/*
 * Message carrying what a browser sign-in window needs: the owner window id, the environment and
 * the session parameters as a query-string collection. The security tokens that come back are
 * wrapped by Execute and handed to the base class for the callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Workstation.Model.DTO;
using Workstation.Model.Services.Rest;

namespace Workstation.View.Services
{
    public class CreateBrowserBasedAuthDialogMessage : WindowMessageCallBackBase
    {
        public CreateBrowserBasedAuthDialogMessage(string ownerWindowId, Action<RestSecurityTokens> callback, EnvironmentDTO environmentDto, List<KeyValuePair<string, string>> sessionParameters) : base(callback)
        {
            ParentWindowId = ownerWindowId;
            EnvironmentDto = environmentDto;
            QueryStringParameters = new NameValueCollection();
            // Copies each pair into a NameValueCollection, where a repeated key keeps both values:
            // [("a","1"),("a","2")] reads back as "1,2". A null list throws here.
            sessionParameters.ForEach(k=> { QueryStringParameters.Add(k.Key, k.Value); });
        }

        public string ParentWindowId { get; set; }

        public EnvironmentDTO EnvironmentDto { get; set; }

        public NameValueCollection QueryStringParameters { get; private set; }

        public void Execute(RestSecurityTokens restSecurityTokens)
        {
            Execute(new object[] { restSecurityTokens });
        }
    }
}
