/*
 * Builds and reads URL query strings. Callers start from an empty collection from
 * GetHttpValueCollection, add escaped name/value pairs with AddEncodedQueryParameter, then hand
 * the collection to BuildUrl, which appends the pairs to a base URL. GetQueryPartFromUrl and
 * GetQueryParameterValue go the other way: the first takes the text after '?', and the second
 * reads one parameter from it, returning null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace ZentaNor.Rest.Contracts.Models.V1.Helpers
{
    public static class UrlHelper
    {
        public const string RepositoryQuerySkiptokenParameter = "$skiptoken";
        public const string ServerModQueryParameterName = "servermod";
        public const char QueryStringDelimiter = '?';
        public const char PathDelimiter = '/';

        /// <summary>
        /// AddEncodedQueryParameter compares the collection's runtime type name with this string,
        /// so a plain NameValueCollection is rejected with WrongTypeMessage.
        /// </summary>
        private const string ExpectedTypeName = "System.Web.HttpValueCollection";
        private const string WrongTypeMessage = "queryParams underlying type should be System.Web.HttpValueCollection";

        public static NameValueCollection GetHttpValueCollection()
        {
            return HttpUtility.ParseQueryString(string.Empty);
        }

        public static NameValueCollection AddEncodedQueryParameter(string queryParamName, string queryParamValue)
        {
            return AddEncodedQueryParameter(GetHttpValueCollection(), queryParamName, queryParamValue);
        }

        public static NameValueCollection AddEncodedQueryParameter(this NameValueCollection queryParams, string queryParamName, string queryParamValue)
        {
            if (queryParams == null)
            {
                throw new ArgumentNullException(nameof(queryParams), "Parameter cannot be null.");
            }

            if (string.IsNullOrWhiteSpace(queryParamName))
            {
                throw new ArgumentException("Parameter cannot be null or empty or whitespace.", nameof(queryParamName));
            }
            if (string.IsNullOrWhiteSpace(queryParamValue))
            {
                throw
                    new ArgumentException("Parameter cannot be null or empty or whitespace.", nameof(queryParamValue));
            }

            if (!string.Equals(queryParams.GetType().ToString(), ExpectedTypeName))
            {
                throw new ArgumentException(WrongTypeMessage);
            }

            // Name and value are percent-escaped here, so BuildUrl writes them unchanged; "a b" is
            // stored as "a%20b". Adding the same name twice keeps both values under that key.
            queryParams.Add(Uri.EscapeDataString(queryParamName), Uri.EscapeDataString(queryParamValue));
            return queryParams;
        }

        public static string BuildUrl(string baseUrl, NameValueCollection queryParams)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ArgumentException("Parameter cannot be null or empty or whitespace.", nameof(baseUrl));
            }

            if (queryParams != null && queryParams.Count > 0)
            {
                IList<string> queryParamsStrings = new List<string>(queryParams.Count);
                // Each key yields one "name=value" piece; a name added twice reads back with its
                // values joined by a comma, as in "k=a,b".
                foreach (string key in queryParams)
                {
                    queryParamsStrings.Add(string.Join("=", key, queryParams[key]));
                }

                // The separator depends on the base URL. With no '?', it is '?': "docs" plus "x=1"
                // gives "docs?x=1". With text after one '?', it is '&': "docs?a=1" gives
                // "docs?a=1&x=1". With a trailing '?', it is empty: "docs?" gives "docs?x=1". A
                // URL with two or more '?' splits into three or more parts and is treated like one
                // with none.
                var splittedUrl = baseUrl.Split(QueryStringDelimiter);
                var hasQueryParams = splittedUrl.Length == 2;
                var hasValue = !string.IsNullOrWhiteSpace(splittedUrl.Last());
                return
                    string.Join(
                        hasQueryParams ?
                        hasValue ?
                        "&" :
                        string.Empty :
                        QueryStringDelimiter.ToString(),
                        baseUrl,
                        string.Join("&", queryParamsStrings));
            }

            return baseUrl;
        }

        public static string GetQueryPartFromUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("Parameter cannot be null or empty or whitespace.", nameof(url));
            }

            string[] splittedUrl = url.Split(QueryStringDelimiter);

            // Returns the text after the '?' only when there is exactly one '?' and something
            // non-blank follows it: "a?b=1" gives "b=1", while "a", "a?" and "a?b?c" give null.
            if (splittedUrl.Length == 2 && !string.IsNullOrWhiteSpace(splittedUrl.Last()))
            {
                return splittedUrl.Last();
            }

            return null;
        }

        public static string GetQueryParameterValue(this string url, string parameterName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(url) && Uri.IsWellFormedUriString(url, UriKind.Relative))
                {
                    var query = GetQueryPartFromUrl(url);
                    if (query != null)
                    {
                        var queryCollection = HttpUtility.ParseQueryString(query);
                        if (queryCollection[parameterName] != null)
                        {
                            return queryCollection[parameterName];
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Don't do anything.
            }

            return null;
        }
    }
}
