/*
 * Formats and reads profile attribute values: it joins several values or descriptions into one
 * display string, and reads date and integer values from text with fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Properties;

namespace ZentaNor.Client.Common.Contracts
{
    public static class ProfileAttributeValueHelper
    {
        /// <summary>
        /// Joins values with the separator plus a space and wraps in braces any value containing
        /// the separator, so "a" and "b;c" give "a; {b;c}". A null separator becomes empty, and
        /// since every string contains the empty string, every value is then wrapped. Null or empty
        /// input gives an empty string.
        /// </summary>
        public static string JoinMultipleValues(this IEnumerable<string> values, string separator = ";", bool alwaysWrapToBraces = false)
        {
            var resultValue = string.Empty;

            if (values != null && values.Any())
            {
                var separatorToUse = separator ?? string.Empty;

                resultValue = string.Join(separatorToUse + " ",
                    values.Select(value => alwaysWrapToBraces || value.Contains(separatorToUse) ? "{" + value + "}" : value));
            }

            return resultValue;
        }

        public static string JoinMultipleDescriptions(this IEnumerable<string> descriptions)
        {
            if (descriptions == null || !descriptions.Any())
            {
                return string.Empty;
            }

            // A single description is returned as it is; two or more collapse to the
            // MultipleValuesCaption resource.
            return descriptions.Count() == 1 ? descriptions.FirstOrDefault() : Resources.MultipleValuesCaption;
        }

        public static DateTime GetDateTimeValue(string attributeValue)
        {
            var result = new DateTime();

            if (!string.IsNullOrWhiteSpace(attributeValue))
            {
                // Uses the current culture. Blank or unparseable text leaves the default of new
                // DateTime(), which is DateTime.MinValue.
                DateTime.TryParse(attributeValue, out result);
            }

            return result;
        }

        public static int? GetNumericValue(string attributeValue)
        {
            // Returns null rather than zero for blank or non-integer text such as "12.5".
            if (!string.IsNullOrWhiteSpace(attributeValue) && int.TryParse(attributeValue, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
