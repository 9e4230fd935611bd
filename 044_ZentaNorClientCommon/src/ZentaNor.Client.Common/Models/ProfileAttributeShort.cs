/*
 * Short profile attribute value with an optional date and description, turned into display text
 * and ordered through IComparable.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class ProfileAttributeShort : IComparable
    {
        private const string ATTRIBUTE_VALUE_FORMATTER = "{0} - {1}";

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public DateTime DateValue { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Description { get; set; }

        public string GetStringAttributeValue()
        {
            // A set date wins over text; for example, Value "A" with Description "Alpha" and no
            // date gives "A - Alpha".
            if (DateValue != DateTime.MinValue)
            {
                return DateValue.Date.ToShortDateString();
            }
            else if (!string.IsNullOrEmpty(Value))
            {
                if (!string.IsNullOrEmpty(Description))
                {
                    return string.Format(ATTRIBUTE_VALUE_FORMATTER, Value, Description);
                }
                return Value;
            }
            return string.Empty;
        }

        public int CompareTo(object obj)
        {
            var second = obj as ProfileAttributeShort;
            if (second == null)
            {
                // A null object or one of another type ranks this instance after it.
                return 1;
            }
            // Only this side's date decides: a dated item compares dates, so it sorts after an
            // undated one (MinValue); otherwise the texts are compared using the current culture.
            if (this.DateValue != DateTime.MinValue)
            {
                return this.DateValue.CompareTo(second.DateValue);
            }
            return this.GetStringAttributeValue().CompareTo(second.GetStringAttributeValue());
        }
    }
}
