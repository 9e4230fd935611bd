namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Splunk.Models;

    /// <summary>
    /// Represents service-level object which defines some profile attribute without specific 
    /// tenant scope (<see cref="ProfileAttributeValue"/> implements tenant scope).
    /// </summary>
    [DataContract]
    public class ProfileAttributeShort : IComparable
    {
        private const string ATTRIBUTE_VALUE_FORMATTER = "{0} - {1}";

        /// <summary>
        /// Gets or sets the profile attribute value.
        /// </summary>
        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public List<string> Values { get; set; }

        [DataMember]
        public List<string> Descriptions { get; set; }

        /// <summary>
        /// Gets or sets the profile attribute numeric value.
        /// </summary>
        [DataMember]
        public int? NumericValue { get; set; }

        /// <summary>
        /// Gets or sets the profile attribute date (UTC) value.
        /// </summary>
        [DataMember]
        public DateTime DateValue { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Returns the string value of the profile attribute based on its type.
        /// </summary>
        public string GetStringAttributeValue()
        {
            // DateTime.MinValue means "no date". A set date wins over Value and Description and
            // uses the current culture's short date.
            if (DateValue != DateTime.MinValue)
            {
                return DateValue.Date.ToShortDateString();
            }

            if (!string.IsNullOrEmpty(Value))
            {
                if (!string.IsNullOrEmpty(Description))
                {
                    // Example: Value "123", Description "Tax" gives "123 - Tax".
                    return string.Format(ATTRIBUTE_VALUE_FORMATTER, Value, Description);
                }

                return Value;
            }

            return string.Empty;
        }

        public int CompareTo(object obj)
        {
            var profileAttributeShort = obj as ProfileAttributeShort;

            // Null or non-matching objects return 1, so this instance sorts after them.
            if (profileAttributeShort == null) return 1;

            if (DateValue != DateTime.MinValue)
            {
                // Compared against the other's DateValue even when that is MinValue, so dated
                // items sort after undated ones.
                return DateValue.CompareTo(profileAttributeShort.DateValue);
            }
            else if ((NumericValue.HasValue && profileAttributeShort.NumericValue.HasValue))
            {
                // Numbers are used only when both sides have one. Otherwise the comparison falls
                // back to culture-sensitive string comparison.
                return NumericValue.Value.CompareTo(profileAttributeShort.NumericValue);
            }
            else
            {
                return GetStringAttributeValue().CompareTo(profileAttributeShort.GetStringAttributeValue());
            }
        }
    }
}
