/*
 * Escapes strings for URLs. An attribute value containing any of / \ + ? % is escaped one extra
 * time before the normal escaping.
 */
using System;

namespace ZentaNor.Rest.Client.Helpers
{
    public static class UrlEncodingHelper
    {
        private static readonly char[] customAttributeDoubleUrlEncodedChars = {'/','\\','+','?','%'};

        /// <summary>
        /// For a/b the result is a%252Fb with double encoding and a%2Fb without it. A value such as
        /// "ab c", which has none of those characters, becomes ab%20c, or is returned unescaped
        /// when isDoubleEncoded is false; null comes back as null.
        /// </summary>
        public static string GetUrlEncodedAttributeValue(string value, bool isDoubleEncoded = true) {

                if (value == null)
                    return value;

                if (value.IndexOfAny(customAttributeDoubleUrlEncodedChars) != -1) {

                    value = Uri.EscapeDataString(value);
                }

                if (!isDoubleEncoded)
                    return value;

                return Uri.EscapeDataString(value);
        }

        public static string GetUrlEncodedString(string value)
        {
                if (value != null) {

                    return Uri.EscapeDataString(value);
                }

                return value;
        }
    }
}
