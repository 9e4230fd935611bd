namespace ZentaNor.Client.Common.Contracts.Models
{
    using Splunk.Models;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides extention methods for <see cref="ProfileAttribute"/> and helper methods.
    /// </summary>
    public static class ProfileAttributeExtentionsAndHelpMethods
    {
        #region Fields

        /// <summary>
        /// No spaces around it, so splitting on this also cuts an "OR" that sits inside a word
        /// unless the value is wrapped in braces.
        /// </summary>
        private const string AttributeSearchValuesSeparator = "OR";
        private const char AttributeValuesSeparator = ';';
        private const string OpeningCurlyBrace = "{";
        private const string ClosingCurlyBrace = "}";

        #endregion

        #region ProfileAttribute type extention methods

        /// <summary> Verifies whether the specified list of profile attributes has hold and matter attributes.</summary>
        public static bool HasHold(this List<ProfileAttribute> attributes)
        {
            // False for null or empty lists. A null Hold counts as not held.
            return attributes != null &&
                attributes.Count > 0 && 
                attributes.Any(attribute =>
                    attribute.Definition.UseLookup &&
                    attribute.Definition.IsLookupVisible &&
                    attribute.Definition.IsWorkspaceAttribute &&
                    attribute.LookupValues != null &&
                    attribute.LookupValues.Any(i => i.Hold.GetValueOrDefault()));
        }

        /// <summary>
        /// Converts the specified attribute to a string of attribute values divided with semicolon.
        /// </summary>
        public static string GetValueString(this ProfileAttribute attribute)
        {
            // Single-value definitions yield only SingleLookupValue.Key, and keys are not wrapped
            // in braces.
            return attribute.GetValueString(AttributeValuesSeparator.ToString(), false);
        }

        /// <summary>
        /// Get list of all lookups keys
        /// </summary>
        public static List<string> GetAttributesList(this ProfileAttribute attribute)
        {
            // Returns null, not an empty list, when the attribute or its LookupValues is null.
            return attribute?.LookupValues?.Select(x => x.Key)?.ToList();
        }

        /// <summary>
        /// Get list of all lookups descriptions
        /// </summary>
        public static List<string> GetAttributesDescriptionsList(this ProfileAttribute attribute)
        {
            return attribute?.LookupValues?.Select(x => x.Description)?.ToList();
        }

        /// <summary>
        /// Converts the specified profile attribute to a string used for profile constraint search in all his values.
        /// </summary>
        public static string GetSearchValueString(this ProfileAttribute attribute)
        {
            // The separator becomes " OR". forceMultiValue makes even single-value definitions
            // join every lookup key with the wrap flag set.
            return attribute.GetValueString(" " + AttributeSearchValuesSeparator, true, true);
        }

        /// <summary>
        /// Returns empty when there are no lookup values. For single-value output it reads
        /// SingleLookupValue, not LookupValues.
        /// </summary>
        private static string GetValueString(this ProfileAttribute attribute, string separator, bool alwaysWrapToBraces, bool forceMultiValue = false)
        {
            if (attribute.LookupValues == null || !attribute.LookupValues.Any())
            {
                return string.Empty;
            }
            // Only here is AllowMultipleValues honoured; forceMultiValue bypasses it.
            if (!forceMultiValue && !attribute.Definition.AllowMultipleValues)
            {
                if (string.IsNullOrEmpty(attribute.SingleLookupValue?.Key))
                {
                    return string.Empty;
                }

                return !alwaysWrapToBraces ?
                    attribute.SingleLookupValue.Key :
                    OpeningCurlyBrace + attribute.SingleLookupValue.Key + ClosingCurlyBrace;
            }

            // The wrap flag is forced on whenever forceMultiValue is set.
            return ProfileAttributeValueHelper.JoinMultipleValues(attribute.LookupValues.Select(i => i.Key), separator, alwaysWrapToBraces || forceMultiValue);
        }

        /// <summary>
        /// Converts the specified attribute to a string of attribute descriptions divided with semicolon.
        /// </summary>
        public static string GetDescription(this ProfileAttribute attribute)
        {
            // Null attributes or lookup lists are passed through as null rather than failing here.
            return ProfileAttributeValueHelper.JoinMultipleDescriptions(attribute?.LookupValues?.Select(value => value?.Description));
        }

        #endregion

        #region Static Methods

        /// <summary> Splits separated by semicolon into separate values. It takes into account the "Description" containing semicolon separation.</summary>
        public static List<string> DivideToValues(this string initialAttributeValue, bool trimEndSemicolons = false)
        {
            // trimEndSemicolons strips trailing ';' before splitting, so "a;b;;" gives no empty
            // trailing entries.
            return GetDividedValues(initialAttributeValue, AttributeValuesSeparator.ToString(), trimEndSemicolons);
        }

        /// <summary> Splits separated by the "OR" substring into separate values. It takes into account the "Description" containing  "OR" separation.</summary>
        public static List<string> DivideToValuesForSearch(this string initialAttributeValue)
        {
            // Example: "{A OR B} OR {C}" splits into "{A ", " B} " and " {C}". After rejoining and
            // trimming the result is ["A OR B", "C"].
            return GetDividedValues(initialAttributeValue, AttributeSearchValuesSeparator, false);
        }

        private static List<string> GetDividedValues(string initialAttributeValue, string valuesSeparator, bool trimEmptyValues = false)
        {
            // Input without the separator, including null or whitespace, comes back as a one-item
            // list, untrimmed and unmodified.
            if (string.IsNullOrWhiteSpace(initialAttributeValue) || !initialAttributeValue.Contains(valuesSeparator))
            {
                return new List<string> { initialAttributeValue };
            }

            var value = initialAttributeValue;

            if (trimEmptyValues)
            {
                value = TrimSemicolons(initialAttributeValue);
            }

            // StringSplitOptions.None keeps empty pieces between adjacent separators.
            var values = value
                .Split(new[] { valuesSeparator }, System.StringSplitOptions.None)
                .ToList();

            // values.Count is re-read on every pass because JoinValuesIfNeeded removes merged
            // items from the list.
            for (var i = 0; i < values.Count; i++)
            {
                JoinValuesIfNeeded(values, i, valuesSeparator);

                // Trim runs after joining, so spaces inside a braced value survive.
                values[i] = values[i].Trim();
            }

            return values;
        }

        /// <summary>
        /// Works in place. Items from a "{" piece up to the first piece ending in "}" are merged
        /// into one item, with the separator put back. Example with ';': "{a;b};c" gives "a;b" and
        /// "c".
        /// </summary>
        private static void JoinValuesIfNeeded(List<string> values, int possibleValuesIndex, string valuesSeparator)
        {
            if (values[possibleValuesIndex].TrimStart().StartsWith(OpeningCurlyBrace))
            {
                if (!values[possibleValuesIndex].TrimEnd().EndsWith(ClosingCurlyBrace))
                {
                    // inject all values until the closing } brace is encountered, 
                    // i.e. until we reach the end of the Lookup value
                    for (var i = possibleValuesIndex + 1; i < values.Count;)
                    {
                        var nextValue = values[i];
                        values[possibleValuesIndex] = $"{values[possibleValuesIndex]}{valuesSeparator}{nextValue}";
                        values.RemoveAt(i);

                        if (nextValue.TrimEnd().EndsWith(ClosingCurlyBrace))
                        {
                            break;
                        }
                    }
                }

                // When no closing brace was found, the leading "{" stays, since TrimBrackets needs
                // both ends.
                values[possibleValuesIndex] = TrimBrackets(values[possibleValuesIndex]);
            }
        }

        /// <summary> Removes curly brackets from the start and end of the specified value.</summary>
        public static string TrimBrackets(this string value)
        {
            // Removes exactly one brace pair and the surrounding whitespace. Example: " {x} "
            // becomes "x". Without both braces, the value is returned with its whitespace
            // untouched.
            if (value.TrimStart().StartsWith(OpeningCurlyBrace) && value.TrimEnd().EndsWith(ClosingCurlyBrace))
            {
                return value.Trim().Substring(1, value.Trim().Length - 2);
            }

            return value;
        }

        /// <summary> Removes semicolon from the end of the value.</summary>
        public static string TrimSemicolons(this string value)
        {
            // Removes every trailing ';', so "a;;;" becomes "a".
            return value.TrimEnd(AttributeValuesSeparator);
        }

        #endregion

        /// <summary>
        /// isOverwriteNew is checked first and returns every attribute unfiltered, whatever the
        /// destination.
        /// </summary>
        public static List<ProfileAttribute> GetAttributesListForNewDocument(this IEnumerable<ProfileAttribute> attributes, bool isCabinetDestination, bool isOverwriteNew)
        {
            if (isOverwriteNew) return attributes.ToList();

            // For cabinet destinations only a non-empty Value counts. Elsewhere IsSpecified
            // decides.
            if (isCabinetDestination)
                return attributes?.Where(attribute => !string.IsNullOrEmpty(attribute.Value)).ToList();

            return attributes?.Where(attribute => attribute.IsSpecified).ToList();
        }
    }
}
