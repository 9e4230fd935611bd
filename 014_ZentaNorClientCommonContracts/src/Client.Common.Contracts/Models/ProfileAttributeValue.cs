/*
 * Holds one profile attribute's value for an editor session and turns it into display text.
 * AttributeValueFullRepresentation picks "Value - Description" first, then the local date from the
 * stored UTC ticks, then the bare Value. GetTextRepresentation puts the attribute name in front
 * and can shorten both parts with TrimStringToLength. The nested comparer treats two instances as
 * equal by Id and Value alone.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using Splunk.Models;

    /// <summary>
    /// Represents service-level object which defines the value of the specific profile attribute 
    /// within the current editor session. 
    /// </summary>
    [DataContract]
    public class ProfileAttributeValue
    {
        #region Fields

        /// <summary>
        /// The name is cut to 12 characters and the whole line to 40, and three dots are appended
        /// after each cut, so trimmed results can reach 15 and 43 characters.
        /// </summary>
        private const int MAX_PROFILE_ATTRIBUTE_NAME_LENGTH = 12;
        private const int MAX_PROFILE_ATTRIBUTE_LINE_LENGTH = 40;

        private const string PROFILE_ATTRIBUTE_FORMATTER = "{0}: {1}";
        private const string TRIMMING_SYMBOLS = "...";

        /// <summary>
        /// Every space in the formatted line becomes this character, so the text does not break
        /// across lines at its spaces.
        /// </summary>
        private const char UNICODE_NON_BREAKING_SPACE = '\u00A0';

        #endregion

        public static readonly ProfileAttributeValueEqualityComparer CustomEqualityComparer = new ProfileAttributeValueEqualityComparer();

        public ProfileAttributeValue()
        {
        }

        /// <summary>
        /// Initialize profile attribute value with specified attribute id and associated value.
        /// </summary>
        public ProfileAttributeValue(int attributeId, string value)
        {
            this.Id = attributeId;
            this.Value = value;
        }

        /// <summary>
        /// Chains to the two-argument constructor first, so Id and Value are set before the date
        /// ticks, name and description.
        /// </summary>
        public ProfileAttributeValue(int attributeId, string value, long? dateTicksUtcValue, string attributeName, string description): this(attributeId, value)
        {
            this.DateTicksUtcValue = dateTicksUtcValue;
            this.AttributeName = attributeName;
            this.Description = description;
        }

        /// <summary>
        /// Gets or sets the profile attribute ids.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the profile attribute.
        /// </summary>
        [DataMember]
        public string AttributeName { get; set; }

        /// <summary>
        /// Gets or sets the profile attribute value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the profile attribute date (UTC) value.
        /// </summary>
        [DataMember]
        public long? DateTicksUtcValue { get; set; }

        /// <summary>
        /// The stored ticks are read as UTC and converted to the machine's local time zone; null
        /// ticks give null.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? DateLocalValue { get => DateTicksUtcValue.HasValue ? new DateTime(DateTicksUtcValue.Value, DateTimeKind.Utc).ToLocalTime() : (DateTime?)null; }

        /// <summary>
        /// Gets or sets the profile attribute description value.
        /// </summary> 
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// With trim, an AttributeName of "ClientMatterCode" becomes "ClientMatter...", and the
        /// line "ClientMatter...: 1234 - Acme" (28 characters) is kept whole; a line over 40
        /// characters keeps its first 40 plus "...".
        /// </summary>
        public string GetTextRepresentation(bool trim)
        {
            string attributeName = trim ? TrimStringToLength(AttributeName, MAX_PROFILE_ATTRIBUTE_NAME_LENGTH) : AttributeName;
            string result = string.Format(PROFILE_ATTRIBUTE_FORMATTER, attributeName, AttributeValueFullRepresentation)
                .Replace(' ', UNICODE_NON_BREAKING_SPACE);
            // Spaces are already replaced here, so the 40-character cut counts non-breaking spaces
            // like any other character.
            return trim ? TrimStringToLength(result, MAX_PROFILE_ATTRIBUTE_LINE_LENGTH) : result;
        }

        public string AttributeValueFullRepresentation
        {
            get
            {
                // A non-empty Description wins even when a date is set; with a null Value this
                // yields " - Description".
                if (!string.IsNullOrEmpty(this.Description))
                {
                    return Value + " - " + this.Description;
                }
                else if (this.DateLocalValue != null)
                {
                    // Uses the current culture's short date pattern, so the text differs between
                    // machine locales.
                    return this.DateLocalValue?.ToString("d", CultureInfo.CurrentCulture);
                }
                else
                {
                    return this.Value;
                }
            }
        }

        private string TrimStringToLength(string stringToTrim, int maximumLength)
        {
            if (string.IsNullOrEmpty(stringToTrim))
            {
                return string.Empty;
            }

            if (stringToTrim.Length <= maximumLength)
            {
                return stringToTrim;
            }
            else
            {
                return stringToTrim.Substring(0, maximumLength) + TRIMMING_SYMBOLS;
            }
        }

        #region Internal Types

        public class ProfileAttributeValueEqualityComparer : IEqualityComparer<ProfileAttributeValue>
        {
            public bool Equals(ProfileAttributeValue x, ProfileAttributeValue y)
            {
                // Name, date and description are ignored, so values differing only there count as
                // equal.
                return x.Id == y.Id && x.Value == y.Value;
            }

            public int GetHashCode(ProfileAttributeValue obj)
            {
                // Equal objects give equal hashes; distinct pairs such as Id 1 with "23" and Id 12
                // with "3" share a hash, and Equals then tells them apart.
                return (obj.Id.ToString() + obj.Value).GetHashCode();
            }
        }

        #endregion
    }
}
