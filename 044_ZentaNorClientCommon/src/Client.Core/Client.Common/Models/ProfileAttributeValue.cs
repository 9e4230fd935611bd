/*
 * One profile attribute value with its id, display name, optional UTC date ticks and optional
 * description. GetTextRepresentation builds a "name: value" line from
 * AttributeValueFullRepresentation, swaps spaces for non-breaking spaces and can shorten the
 * result. The nested comparer treats two values as equal on id and value alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class ProfileAttributeValue
    {
        /// <summary>
        /// The name is cut at 12 characters and the whole line at 40. Each cut adds "...", so a
        /// trimmed result can reach 15 or 43 characters.
        /// </summary>
        private const int MAX_PROFILE_ATTRIBUTE_NAME_LENGTH = 12;
        private const int MAX_PROFILE_ATTRIBUTE_LINE_LENGTH = 40;
        private const string PROFILE_ATTRIBUTE_FORMATTER = "{0}: {1}";
        private const string TRIMMING_SYMBOLS = "...";
        private const char UNICODE_NON_BREAKING_SPACE = '\u00A0';


        public static ProfileAttributeValueEqualityComparer CustomEqualityComparer =
            new ProfileAttributeValueEqualityComparer();

        public class ProfileAttributeValueEqualityComparer : IEqualityComparer<ProfileAttributeValue>
        {
            /// <summary>
            /// Compares only value and id, all other fields are used only for view
            /// </summary>
            public bool Equals(ProfileAttributeValue x, ProfileAttributeValue y)
                => x.Id == y.Id && x.Value == y.Value;

            /// <summary>
            /// Hashes the concatenation of id and value, so values that are equal under Equals
            /// always hash alike. Different pairs can still collide: id 1 with "23" and id 12 with
            /// "3" both hash "123".
            /// </summary>
            public int GetHashCode(ProfileAttributeValue obj)
                => (obj.Id + obj.Value).GetHashCode();
        }

        public ProfileAttributeValue()
        {
        }

        public ProfileAttributeValue(int attributeId, string value)
        {
            Id = attributeId;
            Value = value;
        }

        public ProfileAttributeValue(int attributeId, string value, long? dateTicksUtcValue, string attributeName,
            string description) : this(attributeId, value)
        {
            DateTicksUtcValue = dateTicksUtcValue;
            AttributeName = attributeName;
            Description = description;
        }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string AttributeName { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public long? DateTicksUtcValue { get; set; }

        /// <summary>
        /// The stored ticks are read as UTC and converted to the machine's local time zone.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? DateLocalValue =>
            DateTicksUtcValue.HasValue
                ? new DateTime(DateTicksUtcValue.Value, DateTimeKind.Utc).ToLocalTime()
                : (DateTime?) null;

        [DataMember]
        public string Description { get; set; }

        public string GetTextRepresentation(bool trim)
        {
            // With trim on, the 13-character name "DocumentOwner" becomes "DocumentOwne...". After
            // the space swap, the whole line is cut to 40 characters plus "...".
            var attributeName = trim
                ? TrimStringToLength(AttributeName, MAX_PROFILE_ATTRIBUTE_NAME_LENGTH)
                : AttributeName;

            // Remove white spaces, because custom profile grid of MS Word ignores any symbols, placed after white space,
            // and doesn't draw any hyphens on the place of them.
            var profileAttributeRepresentation =
                string.Format(PROFILE_ATTRIBUTE_FORMATTER, attributeName, AttributeValueFullRepresentation)
                    .Replace(' ', UNICODE_NON_BREAKING_SPACE);
            return trim ? TrimStringToLength(profileAttributeRepresentation, MAX_PROFILE_ATTRIBUTE_LINE_LENGTH) : profileAttributeRepresentation;
        }

        public string AttributeValueFullRepresentation
        {
            get
            {
                // A description takes precedence over a date: value "12" with description "Sales"
                // gives "12 - Sales". Otherwise a date shows as the current culture's short date,
                // and failing that the raw Value is used.
                if (!string.IsNullOrEmpty(Description))
                    return string.Format("{0} - {1}", Value, Description);

                return DateLocalValue.HasValue ? DateLocalValue?.ToString("d", CultureInfo.CurrentCulture) : Value;
            }
        }

        /// <summary>
        /// Null or empty input returns an empty string, so a missing attribute name still produces
        /// ": value".
        /// </summary>
        private string TrimStringToLength(string stringToTrim, int maximumLength)
        {
            if (string.IsNullOrEmpty(stringToTrim))
                return string.Empty;

            if (stringToTrim.Length <= maximumLength)
                return stringToTrim;

            return stringToTrim.Substring(0, maximumLength) + TRIMMING_SYMBOLS;
        }
    }
}
