/*
 * Builds HTTPS links to documents, search filters, containers and cabinets on a given host from
 * format templates and UrlHelper. It also grows a download-all link one entry at a time, starting
 * a fresh link when the current one is empty or would get too long.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models.V1.Helpers;
using System.Collections.Specialized;

namespace ZentaNor.Client.Common.Helpers
{
    public static class DocumentLinkHelper
    {
        private const string DocumentGoIdPath = "neWeb2/goId.aspx";
        public const string DocumentFilterLink = "https://{0}/neWeb2/searchRes.aspx?newSearch=E&filter=%3D999%28{1}%29";
        public const string ContainerLink = "https://{0}/neWeb2/goid.aspx?env={1}";
        public const string CabinetLink = "https://{0}/neWeb2/cabinetHome.aspx?targetCabinet={1}";
        /// <summary>
        /// Joins several document ids inside one filter, so GetFilterLink with ids "A" and "B" puts
        /// "A%20B" in the filter.
        /// </summary>
        public const string DocumentIdSeparator = "%20";

        private const string DownloadLinkParameter = "dlLinks";
        private const string DownloadAllLinkPath = "neWeb2/delView.aspx";

        public static string GetDocumentLink(string documentId, string host, int? version)
        {
            // A versioned link goes through the search filter page with open and ver appended; an
            // unversioned one uses the goId page with id and open=Y.
            if (version != null)
            {
                return GetFilterLink(documentId, host) + "&open=1&ver=" + version;
            }

            NameValueCollection queries = UrlHelper.AddEncodedQueryParameter("id", documentId);
            queries = UrlHelper.AddEncodedQueryParameter(queries, "open", "Y");

            return UrlHelper.BuildUrl(new UriBuilder
                {
                    Host = host,
                    Scheme = Uri.UriSchemeHttps,
                    Path = DocumentGoIdPath
                }.Uri.ToString(),
                queries);
        }

        public static string GetFilterLink(IEnumerable<string> documentIds, string host)
            => string.Format(DocumentFilterLink, host, string.Join(DocumentIdSeparator, documentIds));

        public static string GetFilterLink(string documentId, string host)
            => string.Format(DocumentFilterLink, host, documentId);

        public static string GetContainerLink(string containerId, string host)
            => string.Format(ContainerLink, host, containerId);

        public static string GetCabinetLink(string cabinetId, string host)
            => string.Format(CabinetLink, host, cabinetId);

        /// <summary>
        /// Returns true only when the link was appended to existingLink; false means newLink is a
        /// fresh download-all link holding just this one entry, which the caller must use in place
        /// of the old one.
        /// </summary>
        public static bool CreateOrAppendDownloadAllLink(string existingLink, string host, string link, out string newLink)
        {
            newLink = string.Empty;
            if (string.IsNullOrEmpty(existingLink))
            {
                newLink = CreateNewDownloadAllLink(host, link);
                return false;
            }

            newLink = UrlHelper.BuildUrl(existingLink, UrlHelper.AddEncodedQueryParameter(DownloadLinkParameter, link));

            // Over 2048 characters the appended result is dropped, and this entry starts a new
            // link instead of being lost.
            if (newLink.Length > 2048)
            {
                newLink = CreateNewDownloadAllLink(host, link);
                return false;
            }

            return true;
        }

        private static string CreateNewDownloadAllLink(string host, string link)
        {
            NameValueCollection queries = UrlHelper.AddEncodedQueryParameter("a", "a");
            queries = UrlHelper.AddEncodedQueryParameter(queries, DownloadLinkParameter, link);

            return UrlHelper.BuildUrl(new UriBuilder
                {
                    Host = host,
                    Scheme = Uri.UriSchemeHttps,
                    Path = DownloadAllLinkPath
                }.Uri.ToString(),
                queries);
        }
    }
}
