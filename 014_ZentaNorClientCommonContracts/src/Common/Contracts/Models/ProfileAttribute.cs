/*
 * Represents one document profile attribute value together with its definition, and checks it
 * through Enterprise Library self-validation. Each [SelfValidation] method adds results tagged
 * with the definition name under the AttributeValue key. Inactive attributes and attributes with a
 * Child dependency are never validated, and all checks except the required one also honor
 * IgnoreValidation. CheckRequired reports the required or prompt state as a value instead of a
 * message. ToNdDocumentAttribute converts the value into the REST attribute shape according to its
 * type.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using DependencyType = ZentaNor.Rest.Contracts.Enums.V1.NdDependencyType;
using NdAttributeType = ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType;
using NdDocumentAttribute = ZentaNor.Rest.Contracts.Models.V1.NdDocumentAttribute;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [HasSelfValidation]
    [DataContract]
    [KnownType(typeof(LookupItem))]
    public class ProfileAttribute : ICloneable
    {
        /// <summary>
        /// Property key attached to every validation result this class adds.
        /// </summary>
        public const string VALUE_PROPERTY = "AttributeValue";
        private const string NEW_LINE = "\r";
        /// <summary>
        /// Matches any character that is neither a digit nor a letter, so a single space or hyphen,
        /// as in "AB 12", flags a Text value.
        /// </summary>
        private static readonly Regex textFormat = new Regex(@"[^\d\p{L}]", RegexOptions.Compiled);
        /// <summary>
        /// Matches any non-digit, so "-5" and "1.5" are both reported as invalid Numeric values.
        /// </summary>
        private static readonly Regex numericFormat = new Regex(@"[^\d]", RegexOptions.Compiled);
        /// <summary>
        /// Absolute length cap applied to every value whatever its type. The definition's MaxLength
        /// can only narrow it, and only for Text and Numeric.
        /// </summary>
        private const int DATABASE_VALUE_MAX_LENGTH = 80000;

        [SelfValidation]
        protected void ValidateRequired(ValidationResults validationResults)
        {
            // This check runs only for an active attribute that is required, or that is
            // prompt-if-empty with TreatPromptIfEmptyAsRequired set. It also needs
            // ValidateDynamicByRequiredRule on and a dependency type other than Child.
            // IgnoreValidation is not consulted here, and a whitespace-only value counts as empty.
            if (!IsActive || !(Definition.PromptIfEmpty && TreatPromptIfEmptyAsRequired || Definition.IsRequired) ||
                ((ValidateDynamicByRequiredRule && Definition.DependencyType != DependencyType.Child) == false)) return;

            if (string.IsNullOrWhiteSpace(Value))
                validationResults.AddResult(new ValidationResult(Resources.EmptyField, this, VALUE_PROPERTY, Definition.Name, null));
        }

        [SelfValidation]
        protected void ValidateTextFormat(ValidationResults validationResults)
        {
            // Lookup attributes, blank values and Child dependencies are skipped. Lookup values
            // are checked in ValidateLookupValue instead.
            if (IgnoreValidation || !IsActive || Definition.UseLookup || (string.IsNullOrWhiteSpace(Value) || Definition.DependencyType == DependencyType.Child)) return;

            if (Definition.Type == NdAttributeType.Text && !Definition.AllowPunctuation && textFormat.IsMatch(Value))
                validationResults.AddResult(new ValidationResult(Resources.ContainsPuntuation, this, VALUE_PROPERTY, Definition.Name, null));

            if (Definition.Type == NdAttributeType.Numeric && numericFormat.IsMatch(Value))
                validationResults.AddResult(new ValidationResult(Resources.InvalidNumeric, this, VALUE_PROPERTY, Definition.Name, null));
        }

        [SelfValidation]
        protected void ValidateValueLength(ValidationResults validationResults)
        {
            if (IgnoreValidation || !IsActive || Definition.DependencyType == DependencyType.Child) return;

            var value = Value;
            var mustBe = DATABASE_VALUE_MAX_LENGTH;
            // When the value is null or no longer than 80000 characters, the cap moves to
            // MaxLength only for a non-lookup Text or Numeric attribute with a non-zero MaxLength.
            // Every other case returns here, and the null check keeps the length test below from
            // reading a null value. A value over 80000 characters skips this block and fails on
            // the absolute cap. For example, MaxLength 10 and an 11-character value report
            // LongValue with 10.
            if ((value?.NullCheck(v => v.Length) ?? 0) <= mustBe)
            {
                if (Definition.Type != NdAttributeType.Text && Definition.Type != NdAttributeType.Numeric) return;
                if (Definition.UseLookup) return;
                if (Definition.MaxLength == 0) return;
                if (value == null) return;
                mustBe = Definition.MaxLength;
            }
            if (value.Length > mustBe)
            {
                var message = String.Format(Resources.LongValue, mustBe);
                validationResults.AddResult(new ValidationResult(message, this, VALUE_PROPERTY, Definition.Name, null));
            }
        }

        [SelfValidation]
        protected void ValidateLookupValue(ValidationResults validationResults)
        {
            if (IgnoreValidation || !IsActive || (!Definition.UseLookup || !Definition.IsLookupVisible) ||
                (string.IsNullOrWhiteSpace(Value) || Definition.DependencyType == DependencyType.Child)) return;

            // The value fails when there are no lookup items or when they do not match it. Only a
            // matched set is then checked for closed items, and only when ValidateByClosedRule is
            // on.
            var isValueNotInLookups = LookupValues?.Any() != true || !IsAllLookupValuesMatched();

            if (isValueNotInLookups)
            {
                validationResults.AddResult(new ValidationResult(Resources.InvalidLookupValue, this, VALUE_PROPERTY, Definition.Name, null));
            }
            else if (ValidateByClosedRule)
            {
                if (LookupValues.Any(i => i.IsClosed))
                {
                    validationResults.AddResult(new ValidationResult(Resources.LookupValuesHasClosedValue, this, VALUE_PROPERTY, Definition.Name, null));
                }
            }
        }

        private bool IsAllLookupValuesMatched()
        {
            if (LookupValues?.Any() != true)
                return false;

            // For a single-value attribute, only the first lookup item's key is compared with
            // Value, ignoring case.
            if (!Definition.AllowMultipleValues)
                return SingleLookupValue?.Key?.Equals(Value, StringComparison.OrdinalIgnoreCase) == true;

            // A multi-value attribute needs as many divided values as lookup items, and every
            // lookup key must appear among them, ignoring case. Divided values A and b match keys
            // a and B. A and A fail against keys A and B, because B is missing.
            var dividedValues = Value.DivideToValues();

            return dividedValues.Count() == LookupValues.Count() &&
                   LookupValues.All(i => dividedValues.Any(j =>
                       j.Equals(i.Key, StringComparison.OrdinalIgnoreCase)));
        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public List<LookupItem> LookupValues { get; set; }

        /// <summary>
        /// The validators, CheckRequired, DateTimeTicks and ToNdDocumentAttribute read this without
        /// a null check, so it must be set before any of them is used.
        /// </summary>
        [DataMember]
        public ProfileAttributeDefinition Definition { get; set; }

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string RepositoryId { get; set; }

        [DataMember]
        public bool IsInitialValueChangedByUser { get; set; }

        [DataMember]
        public bool IsSpecified { get; set; } = true;

        [DataMember]
        public bool IsActive { get; set; } = true;

        [DataMember]
        public bool ValidateByClosedRule { get; set; } = true;

        [DataMember]
        public bool IsAttributeValueEditable { get; set; } = true;

        /// <summary>
        /// Turning this off lets a dynamic attribute with an empty value pass CheckRequired. It
        /// also disables ValidateRequired for every attribute.
        /// </summary>
        [IgnoreDataMember]
        public bool ValidateDynamicByRequiredRule { get; set; } = true;

        /// <summary>
        /// When set, PromptIfEmpty counts as required in both ValidateRequired and CheckRequired.
        /// </summary>
        [IgnoreDataMember]
        public bool TreatPromptIfEmptyAsRequired { get; set; }

        [IgnoreDataMember]
        public LookupItem SingleLookupValue => LookupValues?.FirstOrDefault();

        [IgnoreDataMember]
        public long? DateTimeTicks
        {
            get
            {
                // Returns null for non-date attributes, for empty text, for text that does not
                // parse with invariant formats, and for the minimum date. Otherwise the text is
                // read as local time and returned as UTC ticks.
                if (Definition.Type != NdAttributeType.Date || string.IsNullOrEmpty(Value)) return null;
                if (!DateTime.TryParse(Value, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeLocal, out var date)) return null;
                return date == DateTime.MinValue ? (long?)null : date.ToUniversalTime().Ticks;
            }
        }

        [IgnoreDataMember]
        public bool IgnoreValidation { get; set; }

        public ProfileRequiredCheckResult CheckRequired()
        {
            // Required is tested before PromptIfEmpty. A definition that is both IsRequired and
            // PromptIfEmpty therefore reports Required even without TreatPromptIfEmptyAsRequired.
            if (IsActive && (ValidateDynamicByRequiredRule || !Definition.IsDynamic) && Definition.DependencyType != DependencyType.Child && string.IsNullOrWhiteSpace(Value))
            {
                if (Definition.PromptIfEmpty && this.TreatPromptIfEmptyAsRequired || Definition.IsRequired)
                    return ProfileRequiredCheckResult.Required;
                if (Definition.PromptIfEmpty && !this.TreatPromptIfEmptyAsRequired)
                    return ProfileRequiredCheckResult.PromptIfEmpty;
            }

            return ProfileRequiredCheckResult.None;
        }

        public NdDocumentAttribute ToNdDocumentAttribute(bool allowEmptyDates, bool convertMultiValuesToSingleString = false)
        {
            var attribute = new NdDocumentAttribute { Id = Id };
            switch (Definition.Type)
            {
                case NdAttributeType.Date:
                    // A failed parse leaves date at DateTime.MinValue. An empty or unreadable
                    // value therefore yields null, unless allowEmptyDates is true, in which case
                    // MinValue is sent.
                    var isParsed = DateTime.TryParse(Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date);
                    attribute.DateValue = isParsed ? date : DateTime.MinValue;
                    if (!allowEmptyDates && date == DateTime.MinValue) return null;
                    break;
                case NdAttributeType.LongText:
                    // Converts the platform newline to a bare carriage return. Where
                    // Environment.NewLine is \r\n, "a\r\nb" becomes "a\rb". A null value becomes
                    // an empty string.
                    attribute.Value = (Value ?? string.Empty).Replace(Environment.NewLine, NEW_LINE);
                    break;
                default:
                    // Multi-value lookups are sent as separate Values unless the caller asks for a
                    // single string. All other cases send Value, with null sent as an empty
                    // string.
                    if (!convertMultiValuesToSingleString && Definition.UseLookup && Definition.AllowMultipleValues)
                        attribute.Values = Value.DivideToValues();
                    else
                        attribute.Value = Value ?? string.Empty;
                    break;
            }
            return attribute;
        }

        public object Clone()
        {
            // MemberwiseClone shares LookupValues and Definition with the source. Only Value gets
            // its own string, and a blank or whitespace-only Value becomes an empty string in the
            // clone.
            var cloned =  this.MemberwiseClone() as ProfileAttribute;
            cloned.Value = !string.IsNullOrWhiteSpace(this.Value) ? string.Copy(this.Value) : string.Empty;
            return cloned;
        }
    }
}
