using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Properties;

namespace ZentaNor.Client.Common.Contracts
{
    /// <summary>
    /// Contains helper methods for managing multiple values.
    /// </summary>
    public static class MultiValueHelper
    {
        /// <summary>
        /// Joins multiple values into a single string (optionally wraps every value to {};
        /// values containing the separator are always wrapped in curly braces).
        /// </summary>
        /// <param name="values">The values to join.</param>
        /// <param name="separator">The combining separator.</param>
        /// <param name="alwaysWrapToBraces">Always put value to {}.</param>
        /// <remarks>
        /// The separator string is extended with a space in the joined result for better pretty-printing.
        /// </remarks>
        /// <returns>The joined values.</returns>
        public static string JoinMultipleValues(
            IEnumerable<string> values,
            string separator,
            bool alwaysWrapToBraces)
        {
            var result = string.Empty;

            if (values != null && values.Any())
            {
                // A null separator becomes empty, and since every string contains the empty
                // string, every value is then wrapped and joined by a single space.
                var separatorToUse = separator ?? string.Empty;

                // For values "a" and "b;c" with ";", this gives "a; {b;c}". A null value throws
                // unless alwaysWrapToBraces is true.
                result = string.Join(
                    $"{separatorToUse} ",
                    values.Select(value => alwaysWrapToBraces || value.Contains(separatorToUse) ? $"{{{value}}}" : value));
            }

            return result;
        }

        /// <summary>
        /// Returns empty for null or none, the single description unchanged, or a shared caption
        /// for two or more.
        /// </summary>
        public static string JoinMultipleDescriptions(IEnumerable<string> descriptions)
        {
            if (descriptions == null || !descriptions.Any())
            {
                return string.Empty;
            }

            if (descriptions.Count() == 1)
            {
                return descriptions.FirstOrDefault();
            }

            return Resources.MultipleValuesCaption;
        }
    }
}
