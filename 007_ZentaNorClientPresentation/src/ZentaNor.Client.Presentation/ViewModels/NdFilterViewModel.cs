using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V1;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The text a lookup search is made with, how it matches (from the start or anywhere) and how the results are sorted.
    /// </summary>
    public class NdFilterViewModel : ReactiveObject
    {
        private const string Wildcard = "*";
        private const string SearchValuesSeparator = " OR ";

        private string textToFind;
        private bool useBeginWith;
        private bool useSortByKey = true;
        private bool useSortByDescription;

        public string TextToFind
        {
            get => textToFind;
            set => this.RaiseAndSetIfChanged(ref textToFind, value);
        }

        /// <summary>Gets or sets whether the values match from their start (else anywhere).</summary>
        public bool UseBeginWith
        {
            get => useBeginWith;
            set => this.RaiseAndSetIfChanged(ref useBeginWith, value);
        }

        public bool UseSortByKey
        {
            get => useSortByKey;
            set => this.RaiseAndSetIfChanged(ref useSortByKey, value);
        }

        public bool UseSortByDescription
        {
            get => useSortByDescription;
            set => this.RaiseAndSetIfChanged(ref useSortByDescription, value);
        }

        public NdLookupOrderByType OrderByType => UseSortByKey ? NdLookupOrderByType.Key : NdLookupOrderByType.Description;

        /// <summary>
        /// Makes the lookup search string: each value of the text (one, or each of several when they are allowed) with
        /// wildcards, or as it stands when an exact match is asked; several values are joined by OR.
        /// </summary>
        public string GenerateSearchString(bool allowMultipleValues, bool convertToExactSearchValue)
        {
            var values = allowMultipleValues
                ? ProfileAttributeExtentionsAndHelpMethods.DivideToValues(TextToFind, true)
                : new List<string> { TextToFind };

            return string.Join(SearchValuesSeparator, values
                .Where(value => !string.IsNullOrWhiteSpace(value))
                .Select(value => convertToExactSearchValue ? value.Trim() : ToWildcardSearch(value.Trim())));
        }

        /// <summary>Makes the search string for each of several values of the text.</summary>
        public string GetMultiValueSearchStrings()
        {
            return GenerateSearchString(true, false);
        }

        /// <summary>Makes the search string for the value being typed (the last one when several are allowed).</summary>
        public string GetTypeAheadSearchStrings(bool allowMultipleValues, bool convertToExactSearchValue)
        {
            var value = allowMultipleValues
                ? ProfileAttributeExtentionsAndHelpMethods.DivideToValues(TextToFind).LastOrDefault()
                : TextToFind;

            return string.IsNullOrWhiteSpace(value) ? string.Empty : ToWildcardSearch(value.Trim());
        }

        private string ToWildcardSearch(string value)
        {
            return UseBeginWith ? value + Wildcard : Wildcard + value + Wildcard;
        }
    }
}
