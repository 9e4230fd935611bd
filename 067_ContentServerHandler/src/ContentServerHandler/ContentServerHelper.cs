using System;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace ZentaNor.Rest.ContentServerHandler
{
    /// <summary>
    /// Marks a request as a content operation for the <see cref="ContentServerDelegatingHandler"/> and builds the addresses it calls.
    /// </summary>
    public static class ContentServerHelper
    {
        /// <summary>Name of the request property that holds the <see cref="ContentServerParameters"/> of a content operation.</summary>
        public const string ContentServerParametersProperty = "ContentServerParameters";

        private const string ContentServerSupportedQueryParameter = "contentServerSupported";
        private const string DocumentSegment = "document";
        private const string InfoUriFormat = "{0}/v2/Document/{1}/info?select=Status";

        public static ContentServerParameters GetContentServerParameters(HttpRequestMessage request)
        {
            return request.Properties.TryGetValue(ContentServerParametersProperty, out var parameters)
                ? parameters as ContentServerParameters
                : null;
        }

        public static void SetContentServerParameters(HttpRequestMessage request, ContentServerParameters parameters)
        {
            request.Properties[ContentServerParametersProperty] = parameters;
        }

        internal static ContentServerOperation GetOperation(HttpRequestMessage request)
        {
            if (request.Method == HttpMethod.Get)
            {
                return ContentServerOperation.Download;
            }

            return request.Method == HttpMethod.Put || request.Method == HttpMethod.Post
                ? ContentServerOperation.Upload
                : ContentServerOperation.None;
        }

        /// <summary>The same address that tells the API whether the content may go through the content server.</summary>
        internal static Uri SetContentServerSupported(Uri uri, bool contentServerSupported)
        {
            var builder = new UriBuilder(uri);
            var query = HttpUtility.ParseQueryString(builder.Query);
            query[ContentServerSupportedQueryParameter] = contentServerSupported ? "true" : "false";
            builder.Query = query.ToString();
            return builder.Uri;
        }

        /// <summary>Address of the information of the document whose content <paramref name="contentUri"/> reads or writes.</summary>
        internal static Uri GetInfoRequestUri(Uri contentUri)
        {
            var segments = GetSegments(contentUri, out var documentIndex);
            return documentIndex < 0 || documentIndex + 1 >= segments.Length
                ? null
                : new Uri(string.Format(InfoUriFormat, contentUri.GetLeftPart(UriPartial.Authority), segments[documentIndex + 1]));
        }

        /// <summary>Address that writes the content of the version the API created (newVer) instead of creating another one.</summary>
        internal static Uri GetNewVersionUri(Uri uploadUri, string newVersion)
        {
            var segments = GetSegments(uploadUri, out var documentIndex);
            var builder = new UriBuilder(uploadUri)
            {
                Path = "/" + string.Join("/", segments.Take(documentIndex + 2)) + "/" + newVersion
            };
            return builder.Uri;
        }

        private static string[] GetSegments(Uri uri, out int documentIndex)
        {
            var segments = uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            documentIndex = Array.FindIndex(segments, segment => string.Equals(segment, DocumentSegment, StringComparison.OrdinalIgnoreCase));
            return segments;
        }
    }
}
