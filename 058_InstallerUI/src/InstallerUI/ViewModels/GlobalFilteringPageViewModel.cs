/*
 * Keeps the global content-filter settings as bindable properties and converts them to and from a
 * FilterModel. SetFilterModel stores a baseline filter; when the filter is not the default,
 * SetFilter copies it into the properties. On the way in, the UTC date becomes a local date and
 * the store lists become comma-joined text. GetFilterModel reverses this and copies two values
 * straight from the baseline, so SetFilterModel must be called before GetFilterModel or Validate.
 * Validate checks the date and the custom store text. It then asks the user to confirm any change
 * to a previously set filter, may revert to the baseline, and rebuilds the summary text.
 */
namespace ZentaNor.LDService.InstallerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    using Dialogs;
    using Common.Enums;
    using Common.Models;
    using Properties;

    public class GlobalFilteringPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Joins store lists into text in SetFilter and splits the text back into a list in
        /// GetFilterModel.
        /// </summary>
        private const char FlexStoreLocationsSeparator = ',';
        private bool includeEmailContent;
        private bool includeDocumentContent;
        private Versioning emailVersioning;
        private Versioning documentVersioning;
        private bool doNotSyncOlder;
        private DateTime? filteringDateLocal;
        private string filteringSummary;
        /// <summary>
        /// Baseline filter from the last SetFilterModel call. It is used for change detection, for
        /// discarding edits and for the two values the page does not edit.
        /// </summary>
        private FilterModel initialFilterModel;
        /// <summary>
        /// True only when the loaded baseline differs from FilterModel.Default. Only then does
        /// Validate ask the user to confirm changes.
        /// </summary>
        private bool wasGlobalFilterSet;
        /// <summary>
        /// Accepts one or more comma-separated "x-y" pairs with no whitespace or commas inside a
        /// pair. For example, "a-b,c-d" matches, while "a-b, c-d" (space) and "ab" (no dash) do
        /// not.
        /// </summary>
        private readonly Regex flexStoreRegex = new Regex(@"^[^\s,]+-[^\s,]+(,[^\s,]+-[^\s,]+)*$", RegexOptions.Compiled);
        private FlexStoreLocationOptions flexStoreLocation;
        private FlexStoreOptions excludeFlexStoreType;
        private FlexStoreOptions includeFlexStoreType;
        private string includeCustomFlexStoresString;
        private string excludeCustomFlexStoresString;

        public GlobalFilteringPageViewModel(Model model, IUiInteractionService uiInteractionService) : base(model, uiInteractionService)
        {
            // Fills the properties with defaults. The baseline stays unset until SetFilterModel
            // runs.
            SetFilter(FilterModel.Default);
        }

        /// <summary>
        /// Null stays null. Otherwise the UTC value is shifted to local time and the time of day is
        /// dropped, matching how SetFilter fills FilteringDateLocal.
        /// </summary>
        private static DateTime? ToLocalDate(DateTime? utcDateTime) => utcDateTime?.ToLocalTime().Date;

        /// <summary>
        /// Compares the current properties with the baseline. A versioning difference counts only
        /// when that content type is included, and a date difference counts only when
        /// DoNotSyncOlder is on.
        /// </summary>
        private bool IsFilterChanged()
        {
            var newFilter = GetFilterModel();
            // Done before any early return, so IsFlexStoreFilteringChanged is refreshed on every
            // call, even when another difference is found first.
            IsFlexStoreFilteringChanged = newFilter.IsFlexStoreFilteringChanged(initialFilterModel);

            if (IncludeDocumentContent != initialFilterModel.IncludeDocumentContent)
            {
                return true;
            }

            if (IncludeDocumentContent && DocumentVersioning != initialFilterModel.DocumentVersioning)
            {
                return true;
            }

            if (IncludeEmailContent != initialFilterModel.IncludeEmailContent)
            {
                return true;
            }

            if (IncludeEmailContent && EmailVersioning != initialFilterModel.EmailVersioning)
            {
                return true;
            }

            if (DoNotSyncOlder != initialFilterModel.DoNotSyncOlder)
            {
                return true;
            }

            if (DoNotSyncOlder)
            {
                // Both sides are reduced to dates, so a time of day on the picked value is not
                // reported as a change.
                var newDate = FilteringDateLocal?.Date;
                var initialDate = ToLocalDate(initialFilterModel.FilteringDateUtc);

                if (newDate != initialDate)
                {
                    return true;
                }
            }

            return IsFlexStoreFilteringChanged;
        }

        /// <summary>
        /// For example, ["a-b", "c-d"] becomes "a-b,c-d".
        /// </summary>
        private static string FlexStoresArrayToString(IEnumerable<string> array)
        {
            return string.Join(FlexStoreLocationsSeparator.ToString(), array);
        }

        /// <summary>
        /// Clears the store-change flag and reloads the baseline. If the baseline is the default,
        /// SetFilterModel returns early and the edited values stay in the properties.
        /// </summary>
        private void DiscardSettings()
        {
            IsFlexStoreFilteringChanged = false;
            SetFilterModel(initialFilterModel);
        }

        /// <summary>
        /// Copies every filter field into the bindable properties. The date becomes a local date
        /// only, so the date picker never shows a time.
        /// </summary>
        private void SetFilter(FilterModel filter)
        {
            IncludeDocumentContent = filter.IncludeDocumentContent;
            IncludeEmailContent = filter.IncludeEmailContent;
            DocumentVersioning = filter.DocumentVersioning;
            FilteringDateLocal = filter.FilteringDateUtc?.ToLocalTime().Date;
            EmailVersioning = filter.EmailVersioning;
            DoNotSyncOlder = filter.DoNotSyncOlder;
            FlexStoreLocation = filter.FlexStoreLocation;
            IncludeFlexStoreType = filter.IncludeFlexStoreType;
            ExcludeFlexStoreType = filter.ExcludeFlexStoreType;
            // A null list leaves the current text as it is instead of clearing it.
            if (filter.IncludeCustomFlexStores != null)
            {
                IncludeCustomFlexStoresString = FlexStoresArrayToString(filter.IncludeCustomFlexStores);
            }

            if (filter.ExcludeCustomFlexStores != null)
            {
                ExcludeCustomFlexStoresString = FlexStoresArrayToString(filter.ExcludeCustomFlexStores);
            }
        }

        /// <summary>
        /// Content rules are checked only when some content is included, in this order: date,
        /// excluded stores, included stores. The first failure shows an error and returns false.
        /// </summary>
        public override Task<bool> Validate()
        {
            if (IncludeDocumentContent || IncludeEmailContent)
            {
                if (DoNotSyncOlder)
                {
                    if (FilteringDateLocal == null)
                    {
                        ShowError(Resources.GlobalFilteringPageDateValidationMessage);
                        return Task.FromResult(false);
                    }
                }

                // Custom store text is required and must match the pair pattern only for the
                // location mode that is actually selected.
                if (FlexStoreLocation == FlexStoreLocationOptions.Exclude && ExcludeFlexStoreType == FlexStoreOptions.Custom)
                {
                    if (string.IsNullOrWhiteSpace(ExcludeCustomFlexStoresString) ||
                        !flexStoreRegex.IsMatch(ExcludeCustomFlexStoresString))
                    {
                        ShowError(Resources.GlobalFilteringPageFlexStoresValidation);
                        return Task.FromResult(false);
                    }
                }

                if (FlexStoreLocation == FlexStoreLocationOptions.Include && IncludeFlexStoreType == FlexStoreOptions.Custom)
                {
                    if (string.IsNullOrWhiteSpace(IncludeCustomFlexStoresString) ||
                        !flexStoreRegex.IsMatch(IncludeCustomFlexStoresString))
                    {
                        ShowError(Resources.GlobalFilteringPageFlexStoresValidation);
                        return Task.FromResult(false);
                    }
                }
            }

            // Skipped when no non-default filter was loaded, so a first-time setup never shows the
            // confirmation dialog.
            if (wasGlobalFilterSet && IsFilterChanged())
            {
                var confirmSaveGlobalSettingsViewModel = new ConfirmSaveGlobalSettingsViewModel
                {
                    Message = FlexStoreLocation == FlexStoreLocationOptions.Exclude
                        ? Resources.GlobalFilteringChangeDialogExcludeFlexStore
                        : FlexStoreLocation == FlexStoreLocationOptions.Include
                            ? Resources.GlobalFilteringChangeDialogIncludeFlexStore
                            : Resources.GlobalFilterChangedConfirmationMessage
                };
                // A null dialog result (closed without a choice) becomes false through
                // GetValueOrDefault, so the page does not pass.
                var result = ShowDialog<ZentaNor.LDService.InstallerUI.Dialogs.SaveGlobalSettingsConfirmDialog>(confirmSaveGlobalSettingsViewModel);

                // The dialog view model records the user's choice. Discarding reverts the
                // properties before the summary is rebuilt, so the summary shows the restored
                // values.
                if (confirmSaveGlobalSettingsViewModel.DiscardSettings)
                {
                    DiscardSettings();
                }

                UpdateFilteringSummary();
                return Task.FromResult(result.GetValueOrDefault());
            }

            UpdateFilteringSummary();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Splits on commas and trims each part; null input returns null. For example, "a-b, c-d"
        /// gives ["a-b", "c-d"]. Empty parts such as those from "a-b,," are kept.
        /// </summary>
        private static string[] GetFlexStoreLocationsArrayFromString(string locations) =>
            locations?.Split(FlexStoreLocationsSeparator).Select(s => s.Trim()).ToArray();

        /// <summary>
        /// A custom list is filled only for the active location mode with the Custom type; every
        /// other list stays null. The local date goes back to UTC. Attachment content and document
        /// locations are taken unchanged from the baseline.
        /// </summary>
        public FilterModel GetFilterModel()
        {
            string[] includeStores = null;
            string[] excludeStores = null;

            if (FlexStoreLocation == FlexStoreLocationOptions.Exclude && ExcludeFlexStoreType == FlexStoreOptions.Custom)
            {
                excludeStores = GetFlexStoreLocationsArrayFromString(ExcludeCustomFlexStoresString);
            }

            if (FlexStoreLocation == FlexStoreLocationOptions.Include && IncludeFlexStoreType == FlexStoreOptions.Custom)
            {
                includeStores = GetFlexStoreLocationsArrayFromString(IncludeCustomFlexStoresString);
            }

            return new FilterModel
            {
                IncludeDocumentContent = IncludeDocumentContent,
                IncludeEmailContent = IncludeEmailContent,
                EmailVersioning = EmailVersioning,
                DocumentVersioning = DocumentVersioning,
                DoNotSyncOlder = DoNotSyncOlder,
                FilteringDateUtc = FilteringDateLocal?.ToUniversalTime(),
                FlexStoreLocation = FlexStoreLocation,
                IncludeFlexStoreType = IncludeFlexStoreType,
                ExcludeFlexStoreType = ExcludeFlexStoreType,
                IncludeCustomFlexStores = includeStores,
                ExcludeCustomFlexStores = excludeStores,
                IncludeAttachmentContent = initialFilterModel.IncludeAttachmentContent,
                IncludeDocumentLocations = initialFilterModel.IncludeDocumentLocations,
            };
        }

        /// <summary>
        /// The baseline is always replaced. The properties are overwritten only when the filter
        /// differs from FilterModel.Default under the != comparison.
        /// </summary>
        public void SetFilterModel(FilterModel filter)
        {
            initialFilterModel = filter;
            wasGlobalFilterSet = filter != FilterModel.Default;
            if (!wasGlobalFilterSet)
            {
                return;
            }

            SetFilter(filter);
        }

        public bool IncludeEmailContent
        {
            get { return includeEmailContent; }
            set { RaiseAndSetIfChanged(ref includeEmailContent, value); }
        }

        public bool IncludeDocumentContent
        {
            get { return includeDocumentContent; }
            set { RaiseAndSetIfChanged(ref includeDocumentContent, value); }
        }

        public Versioning EmailVersioning
        {
            get { return emailVersioning; }
            set { RaiseAndSetIfChanged(ref emailVersioning, value); }
        }

        public Versioning DocumentVersioning
        {
            get { return documentVersioning; }
            set { RaiseAndSetIfChanged(ref documentVersioning, value); }
        }

        public bool DoNotSyncOlder
        {
            get { return doNotSyncOlder; }
            set { RaiseAndSetIfChanged(ref doNotSyncOlder, value); }
        }

        public DateTime? FilteringDateLocal
        {
            get { return filteringDateLocal; }
            set { RaiseAndSetIfChanged(ref filteringDateLocal, value); }
        }

        public string FilteringSummary
        {
            get { return filteringSummary; }
            private set { RaiseAndSetIfChanged(ref filteringSummary, value); }
        }

        public FlexStoreLocationOptions FlexStoreLocation
        {
            get { return flexStoreLocation; }
            set { RaiseAndSetIfChanged(ref flexStoreLocation, value); }
        }

        public FlexStoreOptions ExcludeFlexStoreType
        {
            get { return excludeFlexStoreType; }
            set { RaiseAndSetIfChanged(ref excludeFlexStoreType, value); }
        }

        public FlexStoreOptions IncludeFlexStoreType
        {
            get { return includeFlexStoreType; }
            set { RaiseAndSetIfChanged(ref includeFlexStoreType, value); }
        }

        public string ExcludeCustomFlexStoresString
        {
            get { return excludeCustomFlexStoresString; }
            set { RaiseAndSetIfChanged(ref excludeCustomFlexStoresString, value); }
        }

        public string IncludeCustomFlexStoresString
        {
            get { return includeCustomFlexStoresString; }
            set { RaiseAndSetIfChanged(ref includeCustomFlexStoresString, value); }
        }

        /// <summary>
        /// Set as a side effect of IsFilterChanged and cleared by DiscardSettings.
        /// </summary>
        public bool IsFlexStoreFilteringChanged { get; set; }

        /// <summary>
        /// Shows the metadata-only message when no content is included. Otherwise it writes one
        /// line each for documents, email, the date cutoff and the store mode.
        /// </summary>
        private void UpdateFilteringSummary()
        {
            if (!IncludeDocumentContent && !IncludeEmailContent)
            {
                FilteringSummary = Resources.GlobalFilteringPageMetadataOnly;
                return;
            }

            var stringBuilder = new StringBuilder();
            if (IncludeDocumentContent)
            {
                var versioning = DocumentVersioning == Versioning.Official
                    ? Resources.GlobalFilteringPageOfficialVersionsOnly
                    : Resources.GlobalFilteringPageAllVersions;
                stringBuilder.AppendFormat(Resources.GlobalFilteringPageDocumentContent, versioning).AppendLine();
            }

            // Reads the backing field, which holds the same value as IncludeEmailContent.
            if (includeEmailContent)
            {
                var versioning = EmailVersioning == Versioning.Official
                    ? Resources.GlobalFilteringPageOfficialVersionsOnly
                    : Resources.GlobalFilteringPageAllVersions;
                stringBuilder.AppendFormat(Resources.GlobalFilteringPageEmailContent, versioning).AppendLine();
            }

            if (DoNotSyncOlder)
            {
                if (FilteringDateLocal != null)
                {
                    stringBuilder
                        .AppendFormat(
                            Resources.GlobalFilteringPageContentOlderThanIsNotSynced,
                            FilteringDateLocal.Value.ToShortDateString())

                        .AppendLine();
                }
            }

            // Any type other than All shows the custom text exactly as typed.
            if (FlexStoreLocation == FlexStoreLocationOptions.Exclude)
            {
                var output = ExcludeFlexStoreType == FlexStoreOptions.All
                    ? Resources.GlobalFilteringPageExcludeAllNdFlexStoreLocations
                    : string.Format(Resources.GlobalFilteringPageExcludeTheFollowingNdFlexStoreLocations,
                        ExcludeCustomFlexStoresString);
                stringBuilder.Append(output).AppendLine();
            }

            if (FlexStoreLocation == FlexStoreLocationOptions.Include)
            {
                var output = IncludeFlexStoreType == FlexStoreOptions.All
                    ? Resources.GlobalFilteringPageIncludeAllNdFlexStoreLocations
                    : string.Format(Resources.GlobalFilteringPageIncludeTheFollowingNdFlexStoreLocations,
                        IncludeCustomFlexStoresString);
                stringBuilder.Append(output).AppendLine();
            }

            // Removes the final line break. At least one line was appended, because the early
            // return leaves at least one content flag on, so the length cannot go negative.
            stringBuilder.Length -= Environment.NewLine.Length;
            FilteringSummary = stringBuilder.ToString();
        }
    }
}
