/*
 * Describes a published item from JSON. Its three timestamps go through MillisDateTimeConverter,
 * and its owner, author and recipient arrays are built as concrete UserDTO or RecipientDTO arrays.
 * An extension method builds a share link from a root URL and a project id.
 */
using Newtonsoft.Json;
using System;
using Workstation.Model.DTO.UserManagement;
using Workstation.Model.Services.Converters;

namespace Workstation.Model.DTO
{
    public class PublishInfoDTO
    {
        public string Id { get; set; }

        public string Description { get; set; }

        public string ViewId { get; set; }

        [JsonProperty("managedCopyId")]
        public string CopyId { get; set; }

        [JsonProperty("firstPublishDateTime")]
        [JsonConverter(typeof(MillisDateTimeConverter))]
        public DateTime DateCreated { get; set; }

        [JsonProperty("lastPublishDateTime")]
        [JsonConverter(typeof(MillisDateTimeConverter))]
        public DateTime DatePublished { get; set; }

        [JsonProperty("modificationDateTime")]
        [JsonConverter(typeof(MillisDateTimeConverter))]
        public DateTime DateModified { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string IconPath { get; set; }

        public string ProjectId { get; set; }

        /// <summary>
        /// Owner and Author are IOwner arrays filled through ConcreteConverter as UserDTO[].
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<UserDTO[]>))]
        public IOwner[] Owner { get; set; }

        [JsonConverter(typeof(ConcreteConverter<UserDTO[]>))]
        public IOwner[] Author { get; set; }

        /// <summary>
        /// Recipients are built as RecipientDTO[], not UserDTO[].
        /// </summary>
        [JsonConverter(typeof(ConcreteConverter<RecipientDTO[]>))]
        public IOwner[] Recipients { get; set; }
    }

    /// <summary>
    /// Specialized functions for a Publish DTO object
    /// </summary>
    public static class PublishInfoDTOExtensions
    {
        /// <summary>
        /// Returns an empty string unless both rootURL and projectId contain non-whitespace text.
        /// It uses the projectId argument, not the ProjectId property.
        /// </summary>
        public static string GetShareLink(this PublishInfoDTO publishInfo, string rootURL, string projectId)
        {
            var link = string.Empty;

            if (!string.IsNullOrWhiteSpace(rootURL) && !string.IsNullOrWhiteSpace(projectId))
            {
                var uriBuilder = new UriBuilder(rootURL);
                // The segment is added to the root's existing path. With a root path of /lib/,
                // project P and Id X, the path becomes /lib/app/P/X/publish.
                uriBuilder.Path += string.Format("app/{0}/{1}/publish", projectId, publishInfo.Id);
                link = uriBuilder.Uri.AbsoluteUri;
            }

            return link;
        }
    }
}
