/*
 * Holds the state of an advanced search form (text fields, two date ranges, extension and location
 * filters, profile attributes and container scope) and converts it to and from a SearchRequest and
 * an AdvancedSearchParameters. The constructor sets up reactive pipelines that derive
 * IsFieldsNotEmpty and IsSearchByDocumentId and switch the version-search options off when their
 * text is cleared. Initialize must run before the conversion, clearing or validation methods,
 * because those dereference the date range and filter view models that it assigns.
 * ValidateSearchParameters stores its errors in a shared field, and the IDataErrorInfo indexer
 * reports them after a refresh of every binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
/// <summary>
/// Implements IDataErrorInfo so that bindings can ask the indexer at the end of the class for
/// per-property errors, which ValidateSearchParameters fills.
/// </summary>
public class AdvancedSearchParametersViewModel : ViewModelReactiveObject, System.ComponentModel.IDataErrorInfo
{
    /// <summary>
    /// Serves as both the property name raised by the DocumentId setter and the key of its
    /// validation result, so the indexer finds the error when the DocumentId binding queries it.
    /// </summary>
    private const string DOCUMENT_ID_IDENTIFIER = "DocumentId";
    private string documentNames;
    private string documentIds;
    private string modifiedBy;
    private string createdBy;
    private string fullTextSearchStrings;
    private ProfileAttributesReactiveList profileAttributes;
    private readonly ReactiveUI.ObservableAsPropertyHelper<bool> isFieldsNotEmptyPropertyHelper;
    private bool isAnyProfilesAttributeNotEmpty;
    private bool searchSubContainers;
    /// <summary>
    /// Stays null while there are no errors; only ValidateSearchParameters sets it, and the indexer
    /// reads it.
    /// </summary>
    private Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults currentValidationResults;
    private readonly ReactiveUI.ObservableAsPropertyHelper<bool> isSearchByDocumentId;
    private bool hasProfileAttributes;
    private readonly ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger exceptionLogger;
    private bool searchVersionNames;
    private bool searchVersionsText;
    /// <summary>
    /// Set only for the duration of SetSearchParameters, so the clearing subscriptions below ignore
    /// the intermediate values that method writes.
    /// </summary>
    private volatile bool isApplyingSearchParameters = false;

    public AdvancedSearchParametersViewModel(ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger exceptionLogger)
    {
        this.exceptionLogger = exceptionLogger;
        this.ProfileAttributes = new ProfileAttributesReactiveList { ChangeTrackingEnabled = true };
        // Because change tracking is on, every property change of an attribute recomputes the
        // flag; an attribute counts only when it is active and its value is not blank.
        this.ProfileAttributes.ItemChanged.Subscribe(change =>
        {
            this.IsAnyProfilesAttributeNotEmpty = this.ProfileAttributes.Any(attr => attr.IsActive && !string.IsNullOrWhiteSpace(attr.AttributeValue));
        });
        // Combines eleven inputs into one flag that is true when any of them holds something. For
        // example, with every text field blank but one extension filter selected, the flag is
        // true; it starts as false and is delivered on the main thread scheduler.
        this.isFieldsNotEmptyPropertyHelper = this.WhenAny(
                m => m.DocumentName,
                m => m.DocumentId,
                m => m.ModifiedBy,
                m => m.ModifiedDateRangeViewModel.Value,
                m => m.CreatedBy,
                m => m.CreationDateRangeViewModel.Value,
                m => m.FullTextSearchStrings,
                m => m.IsAnyProfilesAttributeNotEmpty,
                m => m.ExtensionsFilterViewModel.HasSelectedFilters,
                m => m.FlexStoreLocationsFilterViewModel.HasSelectedFilters,
                m => m.FlexStoreLocationsFilterViewModel.TextFilterValue,

                    (documentName, documentId, modifiedBy, modifiedDate, createdBy, createdDate, fullTextSearch, isAnyAttributeNotEmpty, hasSelectedExtensionFilters, hasSelectedFlexStoreLocationFilters, flexStoreLocationTextFilterValue) =>
                        !string.IsNullOrWhiteSpace(documentName.Value) ||
                        !string.IsNullOrWhiteSpace(documentId.Value) ||
                        !string.IsNullOrWhiteSpace(modifiedBy.Value) ||
                        !string.IsNullOrWhiteSpace(modifiedDate.Value) ||
                        !string.IsNullOrWhiteSpace(createdBy.Value) ||
                        !string.IsNullOrWhiteSpace(createdDate.Value) ||
                        !string.IsNullOrWhiteSpace(fullTextSearch.Value) ||
                        isAnyAttributeNotEmpty.Value ||
                        hasSelectedExtensionFilters.Value ||
                        hasSelectedFlexStoreLocationFilters.Value ||
                        !string.IsNullOrWhiteSpace(flexStoreLocationTextFilterValue.Value)
                ).ToProperty(this, x => x.IsFieldsNotEmpty, false, ReactiveUI.RxApp.MainThreadScheduler)
            .DisposeWith(this);

        // Clearing the name also unchecks version-name search. The filter skips this while saved
        // parameters are applied, so the ClearSearchParameters step inside SetSearchParameters
        // does not reset the restored value.
        this.WhenAnyValue(model => model.DocumentName).Where(s => !isApplyingSearchParameters).SubscribeUISafe(documentName =>
        {
            if (string.IsNullOrWhiteSpace(documentName))
            {
                this.SearchVersionNames = false;
            }

        }, exceptionLogger).DisposeWith(this);

        // Mirrors the name rule: blank full-text input unchecks version-text search, except while
        // saved parameters are being applied.
        this.WhenAnyValue(model => model.FullTextSearchStrings).Where(s => !isApplyingSearchParameters).SubscribeUISafe(fullTextSearchStrings =>
        {
            if (string.IsNullOrWhiteSpace(fullTextSearchStrings))
            {
                this.SearchVersionsText = false;
            }

        }, exceptionLogger).DisposeWith(this);

        // Any non-whitespace DocumentId switches the form into document-id mode, which
        // ValidateSearchParameters then treats as a separate path.
        this.isSearchByDocumentId = this.WhenAnyValue(viewModel => viewModel.DocumentId)
            .Select(documentId => !string.IsNullOrWhiteSpace(documentId))
            .ToProperty(this, x => x.IsSearchByDocumentId, false, ReactiveUI.RxApp.MainThreadScheduler)
            .DisposeWith(this);
    }

    /// <summary>
    /// The order matters: the child view models must be assigned before FromSearchRequest, which
    /// writes into the date range values. The extension menu is built before any filter could be
    /// applied to it.
    /// </summary>
    public virtual void Initialize(
        ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest,
        ZentaNor.Client.Presentation.ViewModels.DateRangeViewModel creationDate,
        ZentaNor.Client.Presentation.ViewModels.DateRangeViewModel modifiedDate,
        ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter.ExtensionsFilterViewModel extensionsFilterViewModel,
        ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter.FlexStoreLocationsFilterViewModel flexStoreLocationsFilterViewModel)
    {
        this.CreationDateRangeViewModel = creationDate;
        this.ModifiedDateRangeViewModel = modifiedDate;
        this.ExtensionsFilterViewModel = extensionsFilterViewModel;
        this.ExtensionsFilterViewModel.BuildMenuItems();
            
        this.FlexStoreLocationsFilterViewModel = flexStoreLocationsFilterViewModel;
            
        this.FromSearchRequest(searchRequest);
    }

    /// <summary>
    /// Sends only active profile attributes, and Ids are parsed from the DocumentId text.
    /// Subcontainers are passed only when SearchSubContainers is on; otherwise that field is null,
    /// while SearchSubFolders carries the flag itself.
    /// </summary>
    public ZentaNor.Client.Common.Contracts.Models.SearchRequest ToSearchRequest()
    {
        return new ZentaNor.Client.Common.Contracts.Models.SearchRequest
        {
            Name = this.DocumentName,
            ModifiedBy = this.ModifiedBy,
            ModifiedDate = this.ModifiedDateRangeViewModel.Value,
            CreatedBy = this.CreatedBy,
            CreatedDate = this.CreationDateRangeViewModel.Value,
            FullTextSearch = this.FullTextSearchStrings,
            ProfileAttributes = this.ProfileAttributes
                .Where(i => i.IsActive)
                .Select(profileAttribute => profileAttribute.Model)
                .ToList(),
            Ids = ZentaNor.Client.Common.Contracts.Models.SearchRequest.ParseIdForSearching(this.DocumentId),
            ExtensionsFilters = this.ExtensionsFilterViewModel.GetFilters(),
            FlexStoreLocationsFilters = this.FlexStoreLocationsFilterViewModel.GetFilters(),
            ContainerId = ContainerId,
            CabinetId = CabinetId,
            PerformContainerSearch = PerformContainerSearch,
            SearchVersionNames = SearchVersionNames,
            SearchVersionsText = SearchVersionsText,
            SubcontainersForSearch = this.SearchSubContainers ? this.SubcontainersForSearch : null,
            SearchSubFolders = this.SearchSubContainers
        };
    }

    /// <summary>
    /// Dropping the old results and raising a change for every property (an empty name) makes
    /// bindings query the indexer again, so stale errors disappear before the new check.
    /// </summary>
    public bool ValidateSearchParameters()
    {
        currentValidationResults = null;
        this.RaisePropertyChanged(string.Empty);

        // If DocumentID search an DocumentId is invalid, we show error.
        if (this.isSearchByDocumentId.Value)
        {
            // When the id text cannot be parsed, an error is recorded under the DocumentId key and
            // the date ranges are not checked at all.
            if (ZentaNor.Client.Common.Contracts.Models.SearchRequest.ParseIdForSearching(this.DocumentId) == null)
            {
                currentValidationResults = new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults();
                currentValidationResults.AddResult(new Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResult(
                    ZentaNor.Client.Presentation.Properties.Resources.InvalidDocumentIdMessage, this, DOCUMENT_ID_IDENTIFIER, null, null));
                    
                // Raised a second time so the bindings now pick up the new error from the indexer.
                this.RaisePropertyChanged(string.Empty);
                return false;
            }

            // A parsable document id is enough on its own: date ranges are ignored in document-id
            // mode.
            return true;
        }
            
        // Collects the ranges of date-typed profile attributes, then adds the modified and created
        // ranges, so all of them are checked together.
        var dataRangeCriterias = this.ProfileAttributes
            .Where(i => i.Model.Definition.Type == ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType.Date)
            .Select(i => i.DateRangeViewModel)
            .ToList();

        dataRangeCriterias.Add(this.ModifiedDateRangeViewModel);
        dataRangeCriterias.Add(this.CreationDateRangeViewModel);

        // Every range is validated before the result is computed, so each one updates its own
        // error state instead of stopping at the first invalid one.
        foreach (var dateRangeViewModel in dataRangeCriterias)
        {
            dateRangeViewModel.ValidaDateRange();
        }
            
        return dataRangeCriterias.All(i => i.IsValid);
    }

    /// <summary>
    /// Builds the form of the parameters used for saving or restoring a search. Passing DocumentId
    /// through a parse and a format normalises it. ToDictionary throws if two active attributes
    /// share a Model.Id, and PerformContainerSearch and SubcontainersForSearch are not carried
    /// over.
    /// </summary>
    public ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters GetSearchParameters()
    {
        return new ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters()
        {
            SearchSubContainers = this.SearchSubContainers,
            DocumentId = ZentaNor.Client.Common.Contracts.Models.SearchRequest.GetDocumentIdsString(ZentaNor.Client.Common.Contracts.Models.SearchRequest.ParseIdForSearching(this.DocumentId)),
            DocumentName = this.DocumentName,
            CreatedBy = this.CreatedBy,
            CreatedDate = this.CreationDateRangeViewModel.Value,
            ModifiedBy = this.ModifiedBy,
            ModifiedDate = this.ModifiedDateRangeViewModel.Value,
            FullTextSearchString = this.FullTextSearchStrings,
            ProfileAttributes = this.ProfileAttributes
                                    .Where(i => i.IsActive)
                                    .ToDictionary(x => x.Model.Id, x => x.AttributeValue),
            ExtensionsFilters = this.ExtensionsFilterViewModel.GetFilters(),
            FlexStoreLocationsFilters = this.FlexStoreLocationsFilterViewModel.GetFilters(),
            CabinetId = CabinetId,
            ContainerId = ContainerId,
            SearchVersionNames = SearchVersionNames,
            SearchVersionsText = SearchVersionsText
        };
    }

    /// <summary>
    /// Clearing first means that any field missing from searchParams ends up empty rather than
    /// keeping its old value. The finally block resets the guard flag even if a setter throws.
    /// </summary>
    public void SetSearchParameters(ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters searchParams)
    {
        this.isApplyingSearchParameters = true;
        try
        {
            this.ClearSearchParameters();

            this.DocumentId = searchParams.DocumentId;
            this.DocumentName = searchParams.DocumentName;
            this.CreatedBy = searchParams.CreatedBy;
            this.CreationDateRangeViewModel.Value = searchParams.CreatedDate;
            this.ModifiedBy = searchParams.ModifiedBy;
            this.ModifiedDateRangeViewModel.Value = searchParams.ModifiedDate;
            this.FullTextSearchStrings = searchParams.FullTextSearchString;
            this.ExtensionsFilterViewModel.SetFilters(searchParams.ExtensionsFilters);
            this.FlexStoreLocationsFilterViewModel.SetFilters(searchParams.FlexStoreLocationsFilters);
            this.SetProfileAttributesValues(searchParams.ProfileAttributes);
            this.ContainerId = searchParams.ContainerId;
            this.CabinetId = searchParams.CabinetId;
            this.SearchVersionNames = searchParams.SearchVersionNames;
            this.SearchVersionsText = searchParams.SearchVersionsText;
        }
        finally
        {
            this.isApplyingSearchParameters = false;
        }
    }

    /// <summary>
    /// ContainerId is kept only for a container search, while CabinetId is always taken.
    /// PerformContainerSearch is true only for a container search on a Cabinet, Library or Folder.
    /// A container search on any other type stores the ContainerId but leaves
    /// PerformContainerSearch false.
    /// </summary>
    public void SetSearchContainer(ZentaNor.Client.Common.Contracts.Models.SearchContainerInfo containerInfo, bool isContainerSearch)
    {
        this.ContainerId = isContainerSearch ? containerInfo.ContainerId : null;
        this.CabinetId = containerInfo.CabinetId;
        bool performContainerSearch;
        if (isContainerSearch)
        {
            var type = containerInfo.Type;
            performContainerSearch = type == ZentaNor.Client.Common.Contracts.Models.StorageItemType.Cabinet ||
                                     type == ZentaNor.Client.Common.Contracts.Models.StorageItemType.Library ||
                                     type == ZentaNor.Client.Common.Contracts.Models.StorageItemType.Folder;
        }
        else
            performContainerSearch = false;
        this.PerformContainerSearch = performContainerSearch;
    }

    /// <summary>
    /// Null input does nothing, and entries with empty values or an Id that matches no attribute
    /// are skipped. SingleOrDefault throws if two attributes share an Id.
    /// </summary>
    public void SetProfileAttributesValues(Dictionary<int, string> attributes)
    {
        if (attributes == null)
        {
            return;
        }
            
        foreach (var profileAttribute in attributes.Where(x => !string.IsNullOrEmpty(x.Value)))
        {
            var profileViewModel = this.ProfileAttributes.SingleOrDefault(x => x.Model.Id == profileAttribute.Key);
            if (profileViewModel == null)
            {
                continue;
            }

            // Date attributes take the value through their range view model; all other attributes
            // take it as plain text.
            if (profileViewModel.Type == ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType.Date)
            {
                profileViewModel.DateRangeViewModel.Value = profileAttribute.Value;
            }
            else
            {
                profileViewModel.AttributeValue = profileAttribute.Value;
            }

            // Sets value for look up attributes. We need to do it because when we record the search request to history
            // and then create a new search request from it, we edit the attribute Value, because of exact search syntax
            // but we lose the original value
            if (profileViewModel.UseLookup)
            {
                // True when the definition allows multiple values and the text splits into more
                // than one search value; in that case the full text is kept as the model value,
                // not the bracket-stripped one.
                var exactInMultipleValues = profileViewModel.Model.Definition.AllowMultipleValues &&
                                            profileViewModel.AttributeValue.DivideToValuesForSearch().Count > 1;
                profileViewModel.Model.Value = exactInMultipleValues ? 
                    profileViewModel.AttributeValue : 
                    profileViewModel.ValueWithoutExactSearchBrackets;

                // Refers to the same list as the ProfileAttributes property.
                if (profileAttributes.HasDynamicAttributes)
                {
                    // If in fact it is dynamic attribute, we need to pretend that attribute value has been changed
                    // in order to update dynamic attributes
                    var pretendedAttributeValue = new Tools.PretendedAttributeValueToSet
                    {
                        PretendedValue = profileViewModel.Model.Value, 
                        PartialSearch = true
                    };
                    ((System.Windows.Input.ICommand)profileViewModel.SetValueCommand).Execute(pretendedAttributeValue);
                }
                else
                {
                    // if we already did it as a result of dynamic attributes change, we must not
                    // do it too, because we can set wrong IsApplied state
                    profileViewModel.IsApplied =
                        !exactInMultipleValues &&
                        !string.IsNullOrWhiteSpace(profileViewModel.ValueWithoutExactSearchBrackets) &&
                        profileViewModel.AttributeValue != profileViewModel.ValueWithoutExactSearchBrackets;
                }
            }
            else
            {
                // Attributes without lookup always store the bracket-stripped value in the model.
                profileViewModel.Model.Value = profileViewModel.ValueWithoutExactSearchBrackets;
            }
        }
    }

    /// <summary>
    /// Resets the text fields to an empty string, not null, and clears both ends of each date
    /// range, the filter selections and every profile attribute. The container scope, the version
    /// flags and SearchSubContainers are left unchanged.
    /// </summary>
    public void ClearSearchParameters()
    {
        this.DocumentId = string.Empty;
        this.DocumentName = string.Empty;
        this.CreatedBy = string.Empty;
        this.ModifiedBy = string.Empty;
        this.FullTextSearchStrings = string.Empty;
        this.CreationDateRangeViewModel.DateFromValue = string.Empty;
        this.CreationDateRangeViewModel.DateToValue = string.Empty;
        this.ModifiedDateRangeViewModel.DateFromValue = string.Empty;
        this.ModifiedDateRangeViewModel.DateToValue = string.Empty;
        this.ExtensionsFilterViewModel.ClearSelection();
        this.FlexStoreLocationsFilterViewModel.ClearSelection();
            
        foreach (var attribute in this.ProfileAttributes)
        {
            attribute.AttributeValue = string.Empty;
            attribute.IsApplied = false;
            if (attribute.Type == ZentaNor.Rest.Contracts.Enums.V1.NdAttributeType.Date)
            {
                // Date attributes hold their value in a range view model as well, so that range is
                // cleared too.
                attribute.DateRangeViewModel.ClearValueData();
            }
        }
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is !A || (B &amp;&amp; C). A request whose
    /// AllSearchCriteriasExceptExtensionsFilters() is false is accepted straight away; otherwise
    /// both filter view models must accept their filters.
    /// </summary>
    public bool AreSearchParametersValid(ZentaNor.Client.Common.Contracts.Models.AdvancedSearchParameters searchCriteria)
    {
        var request = ZentaNor.Client.Common.Contracts.Models.SearchRequest.FromAdvancedSearchParameters(searchCriteria);
        return !request.AllSearchCriteriasExceptExtensionsFilters() || this.ExtensionsFilterViewModel.CheckFiltersCanBeApplied(request.ExtensionsFilters) && this.FlexStoreLocationsFilterViewModel.CheckFiltersCanBeApplied(request.FlexStoreLocationsFilters);
    }

    public bool SearchSubContainers
    {
        get
        {
            return this.searchSubContainers;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.searchSubContainers, value);
        }
    }

    public string DocumentName
    {
        get
        {
            return this.documentNames;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.documentNames, value);
        }
    }

    public string DocumentId
    {
        get
        {
            return this.documentIds;
        }

        set
        {
            // The name is passed explicitly so the change notification uses the same key as the
            // validation error.
            this.RaiseAndSetIfChanged(ref this.documentIds, value, DOCUMENT_ID_IDENTIFIER);
        }
    }

    public string ModifiedBy
    {
        get
        {
            return this.modifiedBy;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.modifiedBy, value);
        }
    }

    public string CreatedBy
    {
        get
        {
            return this.createdBy;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.createdBy, value);
        }
    }

    public string FullTextSearchStrings
    {
        get
        {
            return this.fullTextSearchStrings;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.fullTextSearchStrings, value);
        }
    }

    public ProfileAttributesReactiveList ProfileAttributes
    {
        get
        {
            return this.profileAttributes;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref this.profileAttributes, value);
        }
    }

    public bool HasProfileAttributes
    {
        get
        {
            return this.hasProfileAttributes;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref this.hasProfileAttributes, value);
        }
    }

    /// <summary>
    /// Read-only; the value comes from the reactive combination set up in the constructor.
    /// </summary>
    public bool IsFieldsNotEmpty
    {
        get
        {
            return this.isFieldsNotEmptyPropertyHelper.Value;
        }
    }

    public bool IsAnyProfilesAttributeNotEmpty
    {
        get
        {
            return this.isAnyProfilesAttributeNotEmpty;
        }
        set
        {
            this.RaiseAndSetIfChanged(ref this.isAnyProfilesAttributeNotEmpty, value);
        }
    }

    public DateRangeViewModel CreationDateRangeViewModel { get; set; }

    public DateRangeViewModel ModifiedDateRangeViewModel { get; set; }

    public ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter.ExtensionsFilterViewModel ExtensionsFilterViewModel { get; set; }

    public ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter.FlexStoreLocationsFilterViewModel FlexStoreLocationsFilterViewModel { get; set; }

    /// <summary>
    /// Read-only; true whenever DocumentId holds non-whitespace text.
    /// </summary>
    public bool IsSearchByDocumentId
    {
        get
        {
            return this.isSearchByDocumentId.Value;
        }
    }

    /// <summary>
    /// Null or empty strings are left as they are, so null is never turned into empty. Each setter
    /// raises a change only when trimming actually altered the text.
    /// </summary>
    public void TrimUserTypedStringProperties()
    {
        this.DocumentName = string.IsNullOrEmpty(this.DocumentName) ? this.DocumentName : this.DocumentName.Trim();
        this.DocumentId = string.IsNullOrEmpty(this.DocumentId) ? this.DocumentId : this.DocumentId.Trim();
        this.ModifiedBy = string.IsNullOrEmpty(this.ModifiedBy) ? this.ModifiedBy : this.ModifiedBy.Trim();
        this.CreatedBy = string.IsNullOrEmpty(this.CreatedBy) ? this.CreatedBy : this.CreatedBy.Trim();
        this.FullTextSearchStrings = string.IsNullOrEmpty(this.FullTextSearchStrings) ? this.FullTextSearchStrings : this.FullTextSearchStrings.Trim();

        // Only attributes with a value are trimmed, which avoids calling Trim on null.
        foreach (var attribute in this.ProfileAttributes.Where(pa => !string.IsNullOrEmpty(pa.AttributeValue)))
        {
            attribute.AttributeValue = attribute.AttributeValue.Trim();
        }
    }

    /// <summary>
    /// A null or empty request leaves every field untouched. Profile attributes, filters and
    /// version flags are not loaded from the request.
    /// </summary>
    private void FromSearchRequest(ZentaNor.Client.Common.Contracts.Models.SearchRequest searchRequest)
    {
        if (searchRequest?.IsEmpty ?? true)
        {
            return;
        }

        this.DocumentName = searchRequest.Name;
        // Several ids are joined into one space-separated string, the form that
        // ParseIdForSearching later reads back.
        this.DocumentId = searchRequest.Ids.NullCheck(ids => string.Join(" ", ids), null);
        this.CreatedBy = searchRequest.CreatedBy;
        this.ModifiedBy = searchRequest.ModifiedBy;
        this.FullTextSearchStrings = searchRequest.FullTextSearch;
        this.CreationDateRangeViewModel.Value = searchRequest.CreatedDate;
        this.ModifiedDateRangeViewModel.Value = searchRequest.ModifiedDate;
        this.CabinetId = searchRequest.CabinetId;
        this.ContainerId = searchRequest.ContainerId;
    }

    /// <summary>
    /// Changed only by SetSearchContainer; the other container fields are also restored by
    /// SetSearchParameters and FromSearchRequest.
    /// </summary>
    public bool PerformContainerSearch { get; private set; }

    public string ContainerId { get; private set; }

    public string CabinetId { get; private set; }

    /// <summary>
    /// Gets or sets the subfolders for search.
    /// </summary>
    /// <value>
    /// The subfolders for search.
    /// </value>
    public List<string> SubcontainersForSearch { get; set; }

    public bool SearchVersionNames
    {
        get
        {
            return this.searchVersionNames;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.searchVersionNames, value);
        }
    }

    public bool SearchVersionsText
    {
        get
        {
            return this.searchVersionsText;
        }

        set
        {
            this.RaiseAndSetIfChanged(ref this.searchVersionsText, value);
        }
    }

    /// <summary>
    /// Return an error if the data is invalid.
    /// </summary>
    public string Error { get; private set; }

    /// <summary>
    /// Validate the changes in the PropertyName.
    /// </summary>
    /// <param name="columnName">PropertyName to validate.</param>
    /// <returns>Error message if is a Invalid PropertyName.</returns>
    public string this[string columnName]
    {
        // Error is reset on every query, so it holds the message for the column queried last, or
        // an empty string when that column has no result.
        get
        {
            this.Error = string.Empty;
            if (this.currentValidationResults != null)
            {
                // Results are matched by key, so a DocumentId error is found only when the
                // DocumentId column is queried.
                var validationError = this.currentValidationResults.FirstOrDefault(i => i.Key.Equals(columnName));
                if (validationError != null)
                {
                    this.Error = validationError.Message;
                }
            }

            return this.Error;
        }
    }
}
}
