using System;
using System.Collections.Generic;
using System.Linq;
using EnsureThat;

namespace ZentaNor.Authorization.PKCE.Helpers
{
    /// <summary>
    /// Provides methods to properly extract parameters from the URL string.
    /// </summary>
    internal static class UrlHelper
    {
        private const string QueryStartSymbol = "?";

        private static readonly char[] queryDelimiter = { '&' };
        private static readonly char[] keyValueDelimitersArray = { '=' };

        private const char KeyValueDelimiter = '=';
        private const char FragmentDelimiter = '#';

        /// <summary>
        /// Creates a properly encoded query string from the query key-value pairs.
        /// </summary>
        /// <param name="queryParameters">
        /// A dictionary that contains the query parameter names and values.
        /// </param>
        /// <returns>
        /// An encoded query string generated from <paramref name="queryParameters"/>.
        /// </returns>
        public static string CreateQueryString(IDictionary<string, string> queryParameters)
        {
            Ensure.Any.IsNotNull(queryParameters, nameof(queryParameters));

            // Key and value are escaped separately, so '&' or '=' inside them cannot split a pair.
            // For example, {"a b": "c&d"} gives "a%20b=c%26d". Values must not be null, because
            // EscapeDataString throws on null.
            return string.Join("&", queryParameters
                .Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value)}"));
        }

        /// <summary>
        /// Parses query parameters from a query string. Also removes fragment from string, if exists.
        /// Examples:
        /// - queryString: "?code=123&state=124" returns new Dictionary[("code", "123"), ("state", "124")]
        /// - queryString: "?code123&state" returns new Dictionary[("code123", null), ("state", null)]
        /// </summary>
        /// <param name="queryString">Query string.</param>
        /// <returns>A dictionary that contains the query parameter names and values.</returns>
        public static Dictionary<string, string> ParseQueryString(string queryString)
        {
            var accumulator = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            // A string that starts with '#' is only a fragment, so there are no query parameters.
            if (string.IsNullOrEmpty(queryString) ||
                queryString == QueryStartSymbol ||
                queryString[0] == FragmentDelimiter)
            {
                return accumulator;
            }

            // Only one leading '?' is removed.
            string query = queryString.StartsWith(QueryStartSymbol)
                ? queryString.Substring(1)
                : queryString;

            if (query.Contains(FragmentDelimiter))
            {
                // Everything from the first '#' on is the fragment and is dropped.
                query = query.Split(FragmentDelimiter)[0];
            }

            if (string.IsNullOrWhiteSpace(query))
            {
                return accumulator;
            }

            return ParseQuery(accumulator, query);
        }

        private static Dictionary<string, string> ParseQuery(
            Dictionary<string, string> accumulator,
            string query)
        {
            // Empty entries from "&&" or a trailing '&' are skipped.
            foreach (string keyValuePair in query.Split(
                queryDelimiter,
                StringSplitOptions.RemoveEmptyEntries))
            {
                // Skip pairs without a key, e.g. "=value"
                if (keyValuePair[0] == KeyValueDelimiter)
                    continue;
                var splitKeyValue = ParseKeyValuePair(keyValuePair);

                // Keys are case-insensitive, so a repeated key such as "code" and "CODE" makes Add
                // throw ArgumentException.
                accumulator.Add(splitKeyValue.Key, splitKeyValue.Value);
            }
            return accumulator;
        }

        private static KeyValuePair<string, string> ParseKeyValuePair(string keyValuePair)
        {
            // RemoveEmptyEntries means "code=" yields one token and a null value, and "a=b=c"
            // keeps only "b".
            string[] keyValueTokens = keyValuePair.Split(
                keyValueDelimitersArray,
                StringSplitOptions.RemoveEmptyEntries);
            if (keyValueTokens.Length == 1)
            {
                return new KeyValuePair<string, string>(
                    Uri.UnescapeDataString(keyValueTokens[0]),
                    null);
            }
            else
            {
                // Unescaping happens after the split, so an encoded "%3D" stays inside the value.
                return new KeyValuePair<string, string>(
                    Uri.UnescapeDataString(keyValueTokens[0]),
                    Uri.UnescapeDataString(keyValueTokens[1]));
            }
        }
    }

}
