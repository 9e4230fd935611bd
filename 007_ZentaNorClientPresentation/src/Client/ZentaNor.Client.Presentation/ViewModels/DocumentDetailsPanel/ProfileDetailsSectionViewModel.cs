/*
 * Builds and refreshes the profile details section of the document details panel for the first
 * file in the current selection. A selection change, or the section becoming expanded, calls
 * ExecuteLoadingProfileData. That method cancels any earlier load, runs LoadProfileData off the
 * calling thread and passes an uncancelled AttributesLoadingResult to ProcessLoadingProfileResult,
 * which publishes Items and the error state. LoadProfileData fetches document info through the
 * adapter and turns it into five fixed document rows, one row per profile attribute and a closing
 * status row. InitializeAction wires items-list events that patch those rows in place without a
 * full reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using OptionalAttributes = ZentaNor.Rest.Contracts.Enums.V2.OptionalAttributes;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public class ProfileDetailsSectionViewModel : PanelSectionViewModel
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly SemaphoreSlim cancellationSemaphore;

        private string classificationName;
        private string policyName;
        /// <summary>
        /// Set to true once a fetch for the current selection returns without being cancelled. It
        /// is cleared on every selection change, and ExecuteLoadingProfileData checks it to skip
        /// repeat loads.
        /// </summary>
        private bool areItemsLoaded;
        private bool hasError;
        /// <summary>
        /// Id passed to the adapter with each GetDocumentInfo call, so that the next load can
        /// cancel the still-running adapter request by this id.
        /// </summary>
        private string loadingOperationId;
        private MtObservableCollection<ProfileDetailsItemViewModel> items;
        /// <summary>
        /// Source for the token of the latest load. It is replaced on every load, so earlier loads
        /// see cancellation.
        /// </summary>
        private CancellationTokenSource cancellationToken;

        public ProfileDetailsSectionViewModel(IExceptionLogger exceptionLogger, INdFileExplorerAdapter ndFileExplorerAdapter)
        {
            this.exceptionLogger = exceptionLogger;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            items = new MtObservableCollection<ProfileDetailsItemViewModel>();
            cancellationSemaphore = new SemaphoreSlim(1, 1);

            // Only the first FileItemViewModel in the selection is shown. A null or folder-only
            // selection gives a null SelectedDocument, which makes LoadProfileData return an empty
            // list. Loading starts at once only when the panel is open, visible and this section
            // is expanded; otherwise the expand subscription below starts it.
            SetSelectedItems.SubscribeSafe(
                selectedItems =>
                {
                    var selectedFileItemViewModel = (selectedItems as IEnumerable<DirectoryContentItemViewModel>)?.OfType<FileItemViewModel>().FirstOrDefault();
                    SelectedDocument = selectedFileItemViewModel;
                    areItemsLoaded = false;
                    if (IsDetailsPanelOpened && IsDetailsPanelVisible && IsExpanded)
                    {
                        ExecuteLoadingProfileData();
                    }
                }, exceptionLogger).DisposeWith(this);

            // Loads each time the section becomes expanded, and collapsing does nothing. Expanding
            // again for the same selection does nothing while areItemsLoaded stays true.
            this.WhenAnyValue(viewModel => viewModel.IsExpanded).Where(isExpanded => isExpanded).SubscribeSafe(_ =>
            {
                ExecuteLoadingProfileData();
            }, exceptionLogger);
            
            // Raises SectionName again whenever SelectedDocument changes, so bindings read it
            // anew.
            this.ObservableForProperty(i => i.SelectedDocument, false).SubscribeUISafe(
                versions => { this.RaisePropertyChanged(nameof(SectionName)); }, exceptionLogger);
        }

        private void ProcessLoadingProfileResult(AttributesLoadingResult result)
        {
            // A cancelled result is dropped, so the previous rows, loading flag and error text
            // stay until a later result arrives.
            if (!(result.IsCanceled))
            {
                IsLoading = false;
                Items = result.Items;
                ShowError = result.ShowError;
                ErrorText = result.ErrorText;
            }
        }

        private void ExecuteLoadingProfileData()
        {
            CancellationToken tempCancellationToken;
            // Skips the reload when the current selection was already fetched.
            if (!areItemsLoaded)
            {
                // Cancelling before disposing signals any running LoadProfileData through the
                // token it holds. The new source then serves only this load.
                cancellationToken?.Cancel();
                cancellationToken?.Dispose();
                cancellationToken = new CancellationTokenSource();
                // The token is copied into a local. The lambda and the Where filter therefore keep
                // checking this load's token even after a newer load replaces the field.
                tempCancellationToken = cancellationToken.Token;

                // Observable.Start runs LoadProfileData on a scheduler thread. The Where drops the
                // result if this load was cancelled in the meantime, so a stale result cannot
                // overwrite a newer one.
                Observable.Start(() => LoadProfileData(tempCancellationToken))
                .Where(result => !tempCancellationToken.IsCancellationRequested && !result.IsCanceled)
                .SubscribeUISafe(ProcessLoadingProfileResult, exceptionLogger)
                .DisposeWith(this);
            }
        }

        private AttributesLoadingResult LoadProfileData(CancellationToken token)
        {
            // A non-empty id means an earlier adapter request may still be running. It is
            // cancelled through the adapter before a new request starts.
            if (!String.IsNullOrEmpty(loadingOperationId))
            {
                areItemsLoaded = false;
                ndFileExplorerAdapter.CancelOperation(loadingOperationId);
            }

            var items = new MtObservableCollection<ProfileDetailsItemViewModel>();
            var result = new AttributesLoadingResult();

            // IsLoading and ShowError are set directly on the view model here. The result's fields
            // are applied only later, in ProcessLoadingProfileResult.
            IsLoading = true;
            ShowError = false;

            // With no selected document, no fetch is made and the result carries an empty list,
            // which clears the section's rows.
            if (SelectedDocument != null && !token.IsCancellationRequested)
            {
                var documentInfoResult = new OperationResult<DocumentInfo>();
                try
                {
                    // A fresh id for each request lets the next load cancel exactly this call.
                    loadingOperationId = Guid.NewGuid().ToString();
                    // Requests the optional attribute groups the rows below rely on: full and
                    // short profile attributes, sign status, policy data and classification
                    // details.
                    documentInfoResult = ndFileExplorerAdapter.GetDocumentInfo(
                        SelectedDocument.Model.Id,
                        null,
                        new List<OptionalAttributes>()
                        {
                            OptionalAttributes.ProfileVersionInfo,
                            OptionalAttributes.ProfileAttributesShort,
                            OptionalAttributes.SignStatus,
                            OptionalAttributes.PolicyInstance,
                            OptionalAttributes.AppliedPolicies,
                            OptionalAttributes.ProfileAttributes,
                            OptionalAttributes.ClassificationDetails
                        },
                        false,
                        false,
                        loadingOperationId);

                    // A cancelled adapter call or a cancelled token yields IsCanceled, which both
                    // the Where filter and ProcessLoadingProfileResult discard.
                    if (documentInfoResult.Status == OperationStatus.Cancelled || token.IsCancellationRequested)
                    {
                        result.IsCanceled = true;
                        return result;
                    }

                    // Marks the selection as fetched once the call returns uncancelled, whether or
                    // not it carries a result.
                    areItemsLoaded = true;
                }
                catch (Exception exception)
                {
                    // Any exception from the fetch is logged and turned into an error result
                    // instead of reaching the subscriber.
                    exceptionLogger.Log(exception, true, false);
                    ShowLoadingError(result);
                    return result;
                }

                // Rows are added in a fixed order: creator, modifier, type, size and id, then one
                // row per profile attribute, then the status row.
                if (documentInfoResult.HasResult)
                {
                    var documentInfo = documentInfoResult.Result;

                    // CreatedDate is nullable. When it is null, the text is just the name followed
                    // by a space.
                    items.Add(new ProfileDetailsDocumentAttributeItemViewModel
                    {
                        Id = nameof(DocumentInfo.CreatedBy),
                        Caption = Resources.CreatedByCaption,
                        Text = $"{documentInfo.CreatedBy} {documentInfo.CreatedDate?.ToLocalTime()}"
                    });

                    items.Add(new ProfileDetailsDocumentAttributeItemViewModel
                    {
                        Id = nameof(DocumentInfo.ModifiedBy),
                        Caption = Resources.ModifiedByCaption,
                        Text = $"{documentInfo.ModifiedBy} {documentInfo.ModifiedDate?.ToLocalTime()}"
                    });

                    // The type text joins a description looked up from the file name with the
                    // extension in parentheses; for extension pdf it ends in " (.pdf)".
                    items.Add(new ProfileDetailsDocumentAttributeItemViewModel
                    {
                        Id = "Type",
                        Caption = Resources.TypeCaption,
                        Text = $"{FileSystemInfoProvider.GetTypeDescription(documentInfo.FileName, false)} (.{documentInfo.Extension})"
                    });

                    items.Add(new ProfileDetailsDocumentAttributeItemViewModel
                    {
                        Id = nameof(DocumentInfo.Size),
                        Caption = Resources.SizeCaption,
                        Text = documentInfo.Size.ToFileSize()
                    });
                    
                    items.Add(new ProfileDetailsDocumentAttributeItemViewModel
                    {
                        Id = "Id",
                        Caption = Resources.IdCaption,
                        Text = documentInfo.Identifier
                    });

                    // Visibility is computed once per load from the full attribute list. Each
                    // attribute row below then checks it by Id.
                    var showAttributes = ProfileAttributesHelper.GetVisibleAttributes(documentInfo.ProfileAttributes);

                    foreach (var attribute in documentInfo.ProfileAttributes)
                    {
                        string value;

                        // Date attributes hold UTC ticks and are shown as a local short date in
                        // the current culture. Missing ticks give an empty string.
                        if (attribute.Definition.Type == NdAttributeType.Date)
                        {
                            value = attribute.DateTimeTicks.HasValue
                                ? new DateTime(attribute.DateTimeTicks.Value, DateTimeKind.Utc).ToLocalTime()
                                    .ToString("d", CultureInfo.CurrentCulture)
                                : string.Empty;
                        }
                        else
                        {
                            // The lookup text is used only when the definition both uses a lookup
                            // and makes it visible; otherwise the raw Value is shown.
                            value = (attribute.Definition.UseLookup) && (attribute.Definition.IsLookupVisible)
                                ? attribute.GetValueString()
                                : attribute.Value;
                        }

                        var attributeValueDescription = new StringBuilder();
                        // The description is appended only when a value exists: value "A1" with
                        // description "North" gives "A1 - North". An empty value gives empty text
                        // even if a description exists.
                        if (!string.IsNullOrEmpty(value))
                        {
                            attributeValueDescription.Append(value);

                            if (!string.IsNullOrEmpty(attribute.GetDescription()))
                            {
                                attributeValueDescription.Append(" - " + attribute.GetDescription());
                            }
                        }

                        // Multi-valued attributes take their values and descriptions from the
                        // ProfileAttributesShort entry with the same Id, not from the text built
                        // above.
                        if (attribute.Definition.AllowMultipleValues)
                        {
                            var attributeValues = documentInfo.ProfileAttributesShort.FirstOrDefault(x => x.Id == attribute.Id)?.Values;
                            var attributeDescriptions = documentInfo.ProfileAttributesShort.FirstOrDefault(x => x.Id == attribute.Id)?.Descriptions;
                            IEnumerable<string> attributes = null;
                            // Zip pairs values with descriptions by position and stops at the
                            // shorter list, so three values and two descriptions give two entries.
                            // If either list is missing, HiddenAttributes is null.
                            if (attributeDescriptions != null)
                            {
                                attributes = attributeValues != null
                                ? attributeValues.Zip(attributeDescriptions, (a, b) => FormAttributeValueStringWithDesctiption(a, b))
                                : null;
                            }

                            items.Add(new ProfileDetailsProfileMVPAttributesItemViewModel
                            {
                                AttributeId = attribute.Id,
                                Caption = attribute.Definition.Name + ":",
                                HiddenAttributes = attributes != null ? attributes.ToList() : null,
                                IsVisible = showAttributes.Any(attr => attr.Id.Equals(attribute.Id))
                            });
                        }
                        else
                        {
                            items.Add(new ProfileDetailsProfileAttributeItemViewModel
                            {
                                AttributeId = attribute.Id,
                                Caption = attribute.Definition.Name + ":",
                                Text = attributeValueDescription.ToString(),
                                IsVisible = showAttributes.Any(attr => attr.Id.Equals(attribute.Id))
                            });
                        }
                    }
                    
                    // The handlers in InitializeAction find this row as the first item of its
                    // type.
                    items.Add(new ProfileDetailsStatusItemViewModel()
                    {
                        Caption = Resources.StatusCaption,
                        IsApproved = documentInfo.IsApproved,
                        IsLocked = documentInfo.IsLocked,
                        IsSigned = documentInfo.IsSigned
                    });


                    result.ShowError = false;
                }
                else
                {
                    // A call that returned no result is reported as an error with an empty item
                    // list.
                    ShowLoadingError(result);
                }
            }

            // On this path, an error from a missing result still replaces the displayed rows with
            // an empty list.
            result.Items = items;

            return result;
        }

        public MtObservableCollection<ProfileDetailsItemViewModel> Items
        {
            get
            {
                return items;
            }

            set
            {
                // Raises change notification only when the collection reference differs.
                this.RaiseAndSetIfChanged(ref items, value);
            }
        }

        /// <summary>
        /// Connects the section to the browser. The section action opens the profile edit dialog,
        /// and three items-list events update the existing rows without a full reload.
        /// </summary>
        public override void InitializeAction(BaseRepositoryBrowserViewModel browserViewModel)
        {
            Action.SubscribeSafe(_ =>
            {
                browserViewModel.NdItemsListViewModel.ShowEditProfileDialogDialogCommand.Execute(null);
            }, exceptionLogger).DisposeWith(this);

            // When versions change for the selected document, a narrower fetch refreshes only the
            // status flags on the existing status row; the other rows stay as loaded. Events for
            // other documents are ignored.
            browserViewModel.NdItemsListViewModel.VersionsChanged
                 .SubscribeSafe(@object =>
                 {
                     if (@object is StorageItemInfo storageItemInfo)
                     {
                         if (SelectedDocument?.Model?.Id?.Equals(storageItemInfo.Id) == true)
                         {
                             //update IsLocked/IsSigned status

                             var updatedDocumentInfo = ndFileExplorerAdapter.GetDocumentInfo(storageItemInfo.Id, null, new List<OptionalAttributes>()
                             {
                                 OptionalAttributes.ProfileVersionInfo,
                                 OptionalAttributes.SignStatus,
                                 OptionalAttributes.ClassificationDetails
                             },
                             true);
                             // A failed refresh leaves the status row as it was. If no status row
                             // exists yet, the fetched flags are discarded.
                             if (updatedDocumentInfo.IsSuccessful)
                             {
                                 var status = Items.OfType<ProfileDetailsStatusItemViewModel>().FirstOrDefault();
                                 if (status != null)
                                 {
                                     status.IsApproved = updatedDocumentInfo.Result.IsApproved;
                                     status.IsLocked = updatedDocumentInfo.Result.IsLocked;
                                     status.IsSigned = updatedDocumentInfo.Result.IsSigned;
                                 }

                             }
                         }
                         
                     }
                 }, exceptionLogger).DisposeWith(this);

            // Applies profile edits for the selected document in place. Each attribute row matched
            // by AttributeId gets new content and visibility. Rows whose attribute is missing from
            // the event keep their old content, and no rows are added or removed.
            browserViewModel.NdItemsListViewModel.SelectedDocumentProfileAttributesChanged
               .SubscribeSafe(@object =>
               {
                   if (@object is DocumentInfo documentInfo)
                   {
                       if (SelectedDocument?.Model?.Id?.Equals(documentInfo.Id) == true)
                       {
                           var visibleAttributes = ProfileAttributesHelper.GetVisibleAttributes(documentInfo.ProfileAttributes);
                           foreach (var item in Items.OfType<ProfileDetailsProfileAttributeItemViewModel>())
                           {
                               var profileAttribute = documentInfo.ProfileAttributes.FirstOrDefault(attr => attr.Id.Equals(item.AttributeId));
                               if (profileAttribute != null)
                               {
                                   if (item is ProfileDetailsProfileMVPAttributesItemViewModel)
                                   {
                                       // Values and descriptions come from the attribute itself
                                       // rather than ProfileAttributesShort, but are paired by
                                       // position as in LoadProfileData.
                                       var values = profileAttribute.GetAttributesList();
                                       var descriptions = profileAttribute.GetAttributesDescriptionsList();
                                       IEnumerable<string> attributes = null;
                                       if (descriptions != null)
                                       {
                                           attributes = values != null
                                            ? values.Zip(descriptions, (a, b) => FormAttributeValueStringWithDesctiption(a, b))
                                            : null;
                                       }
                                       (item as ProfileDetailsProfileMVPAttributesItemViewModel).HiddenAttributes = attributes != null ? attributes.ToList() : null;
                                   }
                                   else
                                   {
                                       // Uses the same lookup-or-raw choice and the same value and
                                       // description joining as LoadProfileData. This path has no
                                       // separate date branch.
                                       var value = (profileAttribute.Definition.UseLookup) && (profileAttribute.Definition.IsLookupVisible)
                                                    ? profileAttribute.GetValueString()
                                                    : profileAttribute.Value;

                                       var attributeValueDescription = new StringBuilder();
                                       if (!string.IsNullOrEmpty(value))
                                       {
                                           attributeValueDescription.Append(value);

                                           if (!string.IsNullOrEmpty(profileAttribute.GetDescription()))
                                           {
                                               attributeValueDescription.Append(" - " + profileAttribute.GetDescription());
                                           }
                                       }
                                       item.Text = attributeValueDescription.ToString();
                                   }
                                  
                                   // Visibility is recomputed from the updated attribute list, so
                                   // an edit can show or hide a row.
                                   item.IsVisible = visibleAttributes.Any(attr => attr.Id.Equals(item.AttributeId));
                               }
                           }

                       }
                   }
               }, exceptionLogger).DisposeWith(this);

            // Lock changes update only IsLocked on the status row. No document Id check is made,
            // so every StorageItemInfo from this event is applied.
            browserViewModel.NdItemsListViewModel.SelectedDocumentLockedStatusChanged
                .SubscribeSafe(@object =>
                {
                    if (@object is StorageItemInfo storageItemInfo)
                    {
                        var status = items.OfType<ProfileDetailsStatusItemViewModel>().FirstOrDefault();
                        if (status != null)
                        {
                            status.IsLocked = storageItemInfo.IsLocked;
                            status.RaisePropertyChanged(nameof(ProfileDetailsStatusItemViewModel.HasStatus));
                        }
                    }

                }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Joins a value and its description as "value - description". A null or empty description
        /// returns the value alone, so ("A1", null) gives "A1".
        /// </summary>
        private string FormAttributeValueStringWithDesctiption(string value, string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return value;
            }
                
            return string.Format("{0} - {1}", value, description);
        }

        /// <summary>
        /// Fills only the result; the text appears once ProcessLoadingProfileResult applies it.
        /// SectionName is inserted into the resource format string.
        /// </summary>
        private void ShowLoadingError(AttributesLoadingResult result)
        {
            result.ShowError = true;
            result.ErrorText = string.Format(Resources.DetailsPanelSectionFailedToLoadMessage, SectionName);
        }

        public override string ActionName => Resources.ProfileDetailsActionName;

        public override string SectionName => Resources.ProfileDetailsSectionName;

        public override string AutomationId => "ProfileAttributeSection";

        protected override bool DefaultExpandedState => true;

        public override bool IsActionVisible => true;

        /// <summary>
        /// Carries the outcome of one background load to ProcessLoadingProfileResult, which drops
        /// it when IsCanceled is set.
        /// </summary>
        private class AttributesLoadingResult
        {
            public MtObservableCollection<ProfileDetailsItemViewModel> Items { get; set; }

            public bool IsCanceled { get; set; }

            public bool ShowError { get; set; }

            public string ErrorText { get; set; }
        }
    }
}
