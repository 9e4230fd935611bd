/*
 * Builds relative request URLs: appends path segments, collects escaped query parameters in an
 * HttpValueCollection, joins them into a query string, and reads single parameter values back out
 * of a URL. Parameters are escaped when added, so BuildUrl joins them without encoding them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using ZentaNor.Rest.Infrastructure.netfx.System;

namespace ZentaNor.Rest.Client.Helpers {
    public static class UrlHelper {
        public const char QUERY_STRING_DELIMITER = '?';
        public const char PATH_DELIMITER = '/';

        /// <summary>
        /// AddEncodedQueryParameter requires this runtime type, which HttpUtility.ParseQueryString
        /// returns, and compares it by full type name.
        /// </summary>
        private const string EXPECTED_TYPE_NAME = "System.Web.HttpValueCollection";
        private const string WRONG_TYPE_MESSAGE = "queryParams underlying type should be System.Web.HttpValueCollection";

        public static string AddUrlSegment(this string baseRelativeUrl,
                                          string segment) {

            return AddUrlSegment(baseRelativeUrl, segment, escapeSegment: true);
        }

        /// <summary>
        /// Drops one leading slash from segment, optionally escapes it, and joins with exactly one
        /// slash: a/ plus b gives a/b, a plus /b gives a/b, and an empty base gives b.
        /// EscapeUriString keeps slashes but turns "x y" into x%20y.
        /// </summary>
        public static string AddUrlSegment(string baseRelativeUrl,
                                          string segment,
                                          bool escapeSegment) {

            Guard.NotNull(() => baseRelativeUrl, baseRelativeUrl);
            Guard.NotNullOrEmptyOrWhiteSpace(() => segment, segment);

            string delimiter = PATH_DELIMITER.ToString();
            string segmentCopy = segment.StartsWith(delimiter) ? segment.Substring(1, segment.Length-1) : segment;

            if (escapeSegment) {

                segmentCopy = Uri.EscapeUriString(segmentCopy);
            }
            string url;
            if (string.IsNullOrWhiteSpace(baseRelativeUrl)) {

                url = segmentCopy;
            } else if (baseRelativeUrl.EndsWith(delimiter)) {

                url = string.Join(string.Empty, baseRelativeUrl, segmentCopy);
            } else {

                url = string.Join(delimiter, baseRelativeUrl, segmentCopy);
            }

            // Throws when the joined string is not a well-formed relative or absolute URI.
            if (!Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute)) {

                throw new UriFormatException("AddUrlSegment can't construct well formed uri string");
            }

            return url;
        }

        /// <summary>
        /// Returns an empty collection of the HttpValueCollection type, so it passes
        /// AddEncodedQueryParameter's type check.
        /// </summary>
        public static NameValueCollection GetHttpValueCollection() {

            return HttpUtility.ParseQueryString(string.Empty);
        }

        public static NameValueCollection AddEncodedQueryParameter(string queryParamName,
                                                                    string queryParamValue) {

            return AddEncodedQueryParameter(GetHttpValueCollection(), queryParamName, queryParamValue);
        }

        public static NameValueCollection AddEncodedQueryParameter(
            this NameValueCollection queryParams,
            string queryParamName,
            string queryParamValue) {

            Guard.NotNull(() => queryParams, queryParams);
            // Type.ToString gives the full type name, so only that exact class passes; a plain
            // NameValueCollection throws.
            if (!string.Equals(queryParams.GetType().ToString(), EXPECTED_TYPE_NAME)) {

                throw new ArgumentException(WRONG_TYPE_MESSAGE);
            }

            Guard.NotNullOrEmptyOrWhiteSpace(() => queryParamName, queryParamName);
            Guard.NotNullOrEmptyOrWhiteSpace(() => queryParamValue, queryParamValue);

            // Both name and value are escaped here: for q set to "a b", the stored pair is q and
            // a%20b.
            queryParams.Add(Uri.EscapeDataString(queryParamName), Uri.EscapeDataString(queryParamValue));

            return queryParams;
        }

        /// <summary>
        /// Appends ?name=value pairs joined by &amp;; a null or empty collection returns baseUrl
        /// unchanged.
        /// </summary>
        public static string BuildUrl(string baseUrl, NameValueCollection queryParams) {

            Guard.NotNullOrEmptyOrWhiteSpace(() => baseUrl, baseUrl);

            if (queryParams != null && queryParams.Count > 0) {

                IList<string> queryParamsList = new List<string>(queryParams.Count);

                foreach (string key in queryParams) {
                    // The indexer joins repeated keys with commas, so id added as 1 and then 2 is
                    // emitted as id=1,2.
                    queryParamsList.Add(string.Join("=", key, queryParams[key]));
                }

                // baseUrl is expected to have no query part yet, since a ? is added regardless.
                return string.Join(QUERY_STRING_DELIMITER.ToString(),
                    baseUrl,
                    string.Join("&", queryParamsList));
            }

            return baseUrl;
        }

        /// <summary>
        /// Returns the text after the ? only when the URL has exactly one ? with something after
        /// it: a/b?x=1 gives x=1, while a/b, a/b? and a?b?c give null.
        /// </summary>
        public static string GetQueryPartFromUrl(string url) {

            Guard.NotNullOrEmptyOrWhiteSpace(() => url, url);

            var urlParts = url.Split(new []{ QUERY_STRING_DELIMITER });
            if (urlParts.Length == 2 && !string.IsNullOrWhiteSpace(urlParts.Last())) {

                return urlParts.Last();
            }

            return null;
        }

        /// <summary>
        /// Only well-formed relative URLs are parsed. An absolute URL, a missing query or
        /// parameter, or any exception yields null. ParseQueryString decodes the value, so
        /// ?$skiptoken=a%20b returns "a b".
        /// </summary>
        public static string GetQueryParameterValue(this string url, string parameterName) {

            try {

                if (!string.IsNullOrWhiteSpace(url)
                    && Uri.IsWellFormedUriString(url, UriKind.Relative)) {

                    string queryPart = GetQueryPartFromUrl(url);
                    if (queryPart != null) {

                        NameValueCollection queryParams = HttpUtility.ParseQueryString(queryPart);

                        if (queryParams[parameterName] != null) {

                            return queryParams[parameterName];
                        }
                    }
                }
            } catch (Exception) { }

            return null;
        }
    }
}
