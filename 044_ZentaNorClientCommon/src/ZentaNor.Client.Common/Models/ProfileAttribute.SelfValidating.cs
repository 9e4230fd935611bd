/*
 * Holds one profile attribute's value together with its definition and lookup item, validates it
 * and converts it for the REST client. HasSelfValidation makes the Enterprise Library validator
 * run the four SelfValidation methods. When a rule fails, each method adds a ValidationResult
 * keyed to VALUE_PROPERTY and tagged with Definition.Name. Every rule reads Definition, and the
 * lookup rule also reads LookupValue.
 */
using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Enums;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    [HasSelfValidation]
    [KnownType(typeof(LookupItem))]
    public class ProfileAttribute
    {
        /// <summary>
        /// Absolute ceiling on Value length. Any type is checked against it before any
        /// per-definition MaxLength applies.
        /// </summary>
        private const int DATABASE_VALUE_MAX_LENGTH = 80000;

        public const string VALUE_PROPERTY = "AttributeValue";

        [DataMember]
        public bool IsSpecified { get; set; } = true;

        /// <summary>
        /// Required attributes fail when Value is null, empty or whitespace only. Optional
        /// attributes are never checked here.
        /// </summary>
        [SelfValidation]
        protected void ValidateRequired(ValidationResults validationResults)
        {
            if (!Definition.IsRequired)
            {
                return;
            }

            if (Value == null || string.IsNullOrWhiteSpace(Value))
            {
                validationResults.AddResult(new ValidationResult(Resources.EmptyField, this, VALUE_PROPERTY, Definition.Name, null));
            }
        }

        /// <summary>
        /// Matches any character that is not an ASCII letter or digit, so spaces count as well as
        /// punctuation. For example, "AB 12" and "AB-12" both match, while "AB12" does not.
        /// </summary>
        private static readonly Regex textFormat = new Regex(@"[^\dA-Za-z]", RegexOptions.Compiled);

        /// <summary>
        /// Matches any non-digit, so signs and decimal points fail. For example, "-5" and "1.5"
        /// both match, while "42" does not.
        /// </summary>
        private static readonly Regex numericFormat = new Regex(@"[^\d]", RegexOptions.Compiled);

        [SelfValidation]
        protected void ValidateTextFormat(ValidationResults validationResults)
        {
            // Lookup values are left to ValidateLookupValue, and blank values are left to
            // ValidateRequired.
            if (Definition.UseLookup || string.IsNullOrWhiteSpace(Value))
            {
                return;
            }

            // Text is format-checked only when AllowPunctuation is false.
            if (Definition.Type == NdAttributeType.Text && !Definition.AllowPunctuation && textFormat.IsMatch(Value))
            {
                validationResults.AddResult(new ValidationResult(Resources.ContainsPuntuation, this, VALUE_PROPERTY, Definition.Name, null));
            }

            if (Definition.Type == NdAttributeType.Numeric && numericFormat.IsMatch(Value))
            {
                validationResults.AddResult(new ValidationResult(Resources.InvalidNumeric, this, VALUE_PROPERTY, Definition.Name, null));
            }
        }

        /// <summary>
        /// Works in two tiers. A value longer than DATABASE_VALUE_MAX_LENGTH fails against that
        /// ceiling, whatever its type. A shorter value is checked against Definition.MaxLength only
        /// for non-lookup Text or Numeric attributes with a nonzero MaxLength. Example: a Text
        /// attribute with MaxLength 10 and a 12-character value reports LongValue formatted with
        /// 10.
        /// </summary>
        [SelfValidation]
        protected void ValidateValueLength(ValidationResults validationResults)
        {
            string checkingString = Value;
            int maxLength = DATABASE_VALUE_MAX_LENGTH;
            if (checkingString.NullCheck(v => v.Length, 0) <= maxLength)
            {
                if (Definition.Type == NdAttributeType.Text || Definition.Type == NdAttributeType.Numeric)
                {
                    // A MaxLength of 0 means there is no per-definition limit.
                    if (!Definition.UseLookup && Definition.MaxLength != 0 && checkingString != null)
                    {
                        maxLength = Definition.MaxLength;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }

            if (checkingString.Length > maxLength)
            {
                string message = string.Format(Resources.LongValue, maxLength);
                validationResults.AddResult(new ValidationResult(message, this, VALUE_PROPERTY, Definition.Name, null));
            }
        }

        /// <summary>
        /// A lookup value fails in three cases: no lookup item is attached, the item's Closed date
        /// is today or earlier, or its Key differs from Value ignoring case. A Closed date of
        /// tomorrow still passes.
        /// </summary>
        [SelfValidation]
        protected void ValidateLookupValue(ValidationResults validationResults)
        {
            if (!Definition.UseLookup || string.IsNullOrWhiteSpace(Value))
            {
                return;
            }

            if (LookupValue == null ||
                LookupValue.Closed.HasValue && LookupValue.Closed.Value <= DateTime.Today ||
                LookupValue.NullCheck(x => !x.Key.Equals(Value, StringComparison.OrdinalIgnoreCase), false))
            {
                validationResults.AddResult(new ValidationResult(Resources.InvalidLookupValue, this, VALUE_PROPERTY, Definition.Name, null));
            }
        }

        /// <summary>
        /// Builds the REST DTO with Id. Date attributes send only DateValue and leave Value null.
        /// Other types send Value with DateValue set to DateTime.MinValue.
        /// </summary>
        public NdDocumentAttribute ToNdDocumentAttribute()
        {
            var result = new NdDocumentAttribute { Id = Id };

            if (Definition.Type == NdAttributeType.Date)
            {
                DateTime d;
                // Parses with the invariant culture and AdjustToUniversal. A null or unparseable
                // string sends DateTime.MinValue.
                if (!DateTime.TryParse(Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out d))
                {
                    d = DateTime.MinValue;
                }
                result.Value = null;
                result.DateValue = d;
            }
            else
            {
                result.Value = Value;
                result.DateValue = DateTime.MinValue;
            }

            return result;
        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        [ExpandableObject]
        public LookupItem LookupValue { get; set; }

        [DataMember]
        [ExpandableObject]
        public ProfileAttributeDefinition Definition { get; set; }

        /// <summary>
        /// NdDocumentAttribute id.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        [DataMember]
        public bool IsInitialValueChangedByUser { get; set; }

        /// <summary>
        /// Computed UTC ticks, not serialized. Returns null for non-date types, empty values,
        /// unparseable strings and DateTime.MinValue. Otherwise it parses with AssumeLocal, then
        /// converts to UTC.
        /// </summary>
        [IgnoreDataMember]
        public long? DateTimeTicks
        {
            get
            {
                if (Definition.Type != NdAttributeType.Date || string.IsNullOrEmpty(this.Value))
                {
                    return null;
                }

                DateTime date;
                if (!DateTime.TryParse(Value, System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat, System.Globalization.DateTimeStyles.AssumeLocal, out date) || date == DateTime.MinValue)
                {
                    return null;
                }

                return date.ToUniversalTime().Ticks;
            }
        }
    }
}
