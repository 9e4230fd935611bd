/*
 * Drives the workspace picker used for filing. It builds the list of cabinets the user may file
 * into and suggests a recent location once every profile attribute is applied. It also turns the
 * chosen cabinet and added item into a display path and a tree path of ids.
 * GetAllCabinetsWithWorkspaces must run before GetSelectedWorkspacePath, because it fills the
 * repository list whose count decides whether the repository name leads the path. Suggestions are
 * computed off the UI thread and written into the shared retained-attributes view model, whose
 * only-workspace-attributes flag also gates them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels {
    public class SelectWorkspaceToFilingViewModel : SelectWorkspaceViewModel {
        #region Private fields
        /// <summary>
        /// Kept here as well as passed to the base, so the suggestion lookup in InitializeViewModel
        /// can be started on it.
        /// </summary>
        private readonly System.Reactive.Concurrency.IScheduler asyncSchedulerInstance;
        /// <summary>
        /// Same adapter the base receives; InitializeViewModel uses it to fetch the last suggested
        /// workspace.
        /// </summary>
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        /// <summary>
        /// Fixed third segment of the tree path, placed between the cabinet id and the item id.
        /// </summary>
        const string RECENT_WORKSPACES_ITEM_ID = "RecentWorkspaces";
        /// <summary>
        /// Null until GetAllCabinetsWithWorkspaces runs; GetSelectedWorkspacePath reads its count.
        /// </summary>
        List<StorageItemInfo> userRepositories;
        #endregion

        public SelectWorkspaceToFilingViewModel(IMessageProvider messageProvider,
            ViewModelFactory viewModelFactory,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            INdFileExplorerAdapter adapter,
            System.Reactive.Concurrency.IScheduler asyncSchedulerInstance,
            WorkspaceRetainedAttributesViewModel selectWorkspaceRetainedAttributesViewModel,
            IEchoingServiceAdapter echoingServiceAdapter,
            CabinetHelper cabinetHelper,
            IDialogFactory dialogFactory,
            IInjectionContainer container,
            IInternetConnectionAdapter internetConnectionAdapter) : base(
            messageProvider,
            viewModelFactory,
            cabinetManagementAdapter,
            exceptionLogger,
            adapter,
            asyncSchedulerInstance, selectWorkspaceRetainedAttributesViewModel, echoingServiceAdapter, cabinetHelper, dialogFactory, container, internetConnectionAdapter) {
            DialogTitle = Resources.SelectWorkspaceDialogTitle;
            AcceptButtonCaption = Resources.SaveButtonCaption;

            this.asyncSchedulerInstance = asyncSchedulerInstance;
            ndFileExplorerAdapter = adapter;

            // Sets the edit-profile flag and then runs AcceptAndClose, so whoever reads the dialog
            // afterwards can check IsEditProfileRequired.
            EditProfileCommand = ReactiveCommand.Create().OnExecuteCompleted<object>(_ => {
                IsEditProfileRequired = true;
                AcceptAndClose.Execute(null);
            });
        }

        protected override List<StorageItemInfo> GetAllCabinetsWithWorkspaces() {
            List<StorageItemInfo> cabinets = new List<StorageItemInfo>();
            userRepositories = Adapter.GetRepositories().ToResultOrException();
            // Membership may come back without a result; the null-conditional lookup below then
            // finds nothing and the repository is treated as not external.
            OperationResult<MembershipModel> isExternalAvailableResult = Adapter.GetMembership();
            foreach (StorageItemInfo repository in userRepositories) {
                RepositoryInformation repositoryInformation = isExternalAvailableResult.Result?.Repositories?.FirstOrDefault(repo => repo.Guid.Equals(repository.Id));
                // Only a membership entry whose user type is External counts; a missing entry
                // means not external.
                bool isExternal = repositoryInformation is {UserType: UserType.External};
                List<StorageItemInfo> repositoryCabinets = Adapter.GetDirectories(repository).ToResultOrException();
                cabinets.AddRange(repositoryCabinets.Where(cab =>
                {
                    // Directory items that are not cabinets are dropped in every case.
                    if (cab.ItemType == StorageItemType.Cabinet)
                    {
                        if (isExternal)
                        {
                            CabinetInformation cabinet = repositoryInformation!.Cabinets.FirstOrDefault(cabinet => cabinet.Guid.Equals(cab.Id));
                            // External users see a cabinet only if membership lists it and either
                            // collaboration space is off or external access to workspaces is
                            // granted; an unset access flag counts as denied. Example: listed
                            // cabinet, collaboration on, flag null gives false, so it is hidden.
                            return cabinet != null && (!cabinet.IsCollaborationSpaceEnabled || cabinet.IsExternalHasAccessToWorkspaces.GetValueOrDefault());
                        }

                        return true;
                    }

                    return false;
                }));
            }

            return cabinets;
        }

        /// <summary>
        /// The repository name is prefixed only when there is more than one repository, and
        /// Path.Combine skips the empty first part. Example: two repositories give RepoA\CabX\Ws1,
        /// one gives CabX\Ws1. AddedItem must be a FileNameInfo or the cast throws.
        /// </summary>
        public string GetSelectedWorkspacePath() => Path.Combine(userRepositories.Count > 1 ? CabinetInformation!.RepositoryName : string.Empty, CabinetInformation!.Name, ((FileNameInfo) AddedItem!).Name);

        /// <summary>
        /// Ids run from root to leaf: repository, cabinet, the recent-workspaces node, then the
        /// added item.
        /// </summary>
        public List<string> GetSelectedWorkspaceTreeViewPath() => new() {CabinetInformation!.RepositoryId, CabinetInformation!.Id, RECENT_WORKSPACES_ITEM_ID, AddedItem!.Id};

        public IReactiveCommand<object> EditProfileCommand { get; set; }
        public bool IsEditProfileRequired { get; set; }

        public void InitializeViewModel(string suggestiveEmailAddress) {
            this.suggestiveEmailAddress = suggestiveEmailAddress;
            // Without an address nothing is wired up, so no suggestion is ever made.
            if (!string.IsNullOrEmpty(suggestiveEmailAddress)) {
                // Only IsApplied changes trigger a lookup. Switch keeps just the newest lookup, so
                // a result from an earlier change that finishes late is dropped.
                ProfileAttributeViewModels.ItemChanged
                    .Where(changedPropertyInfo => changedPropertyInfo.PropertyName == nameof(ProfileAttributeViewModel.IsApplied))
                    .Select(_ => Observable.Start(() => {
                        // A cabinet with only workspace-based attributes never gets a suggestion,
                        // even when every attribute is applied.
                        bool hasAllAttributesApplied = ProfileAttributeViewModels.All(profileAttributeViewModels => profileAttributeViewModels.IsApplied) && !SelectWorkspaceRetainedAttributesViewModel.DoesCabinetHaveOnlyWorkspaceBasedAttributes;
                        if (hasAllAttributesApplied) {
                            List<ProfileAttributeValue> workspaceAttributeValues = ProfileAttributeViewModels.Select(workspaceAttribute => new ProfileAttributeValue(workspaceAttribute.Model.Id,
                                workspaceAttribute.AttributeValue, workspaceAttribute.Model.DateTimeTicks, workspaceAttribute.Model.Definition.Name, workspaceAttribute.Model.GetDescription())).ToList();
                            // Blocking on Result happens on the background scheduler, not on the
                            // UI thread.
                            RecentLocationStorageInfo? locationStorageInfo = ndFileExplorerAdapter.GetLastSuggestedWorkspace(suggestiveEmailAddress, workspaceAttributeValues, SelectedCabinet?.Id).Result;

                            return new {
                                LocationStorageInfo = locationStorageInfo,
                                AttributesExceptWorkspaces = locationStorageInfo?.ProfileAttributeValues.Where(attribute => !string.IsNullOrEmpty(attribute.Value)).NullCheck(attributes => attributes.Except(workspaceAttributeValues, ProfileAttributeValue.CustomEqualityComparer).ToList()),
                                AreAllAttributesApplied = hasAllAttributesApplied
                            };
                        }

                        // An empty list rather than null turns the retained-attributes panel off,
                        // and the false flag disables template editing.
                        return new {
                            LocationStorageInfo = (RecentLocationStorageInfo?) null,
                            AttributesExceptWorkspaces = new List<ProfileAttributeValue>(),
                            AreAllAttributesApplied = hasAllAttributesApplied
                        };
                    }, asyncSchedulerInstance)).Switch().SubscribeUISafe(selectedLocationResult => {
                        // All three retained values are replaced together on every result; the
                        // subscription lives as long as this view model.
                        SelectWorkspaceRetainedAttributesViewModel.IsEditTemplateEnabled = selectedLocationResult.AreAllAttributesApplied;
                        SelectWorkspaceRetainedAttributesViewModel.RetainedAttributeValues = selectedLocationResult.AttributesExceptWorkspaces;
                        SelectWorkspaceRetainedAttributesViewModel.RetainedRecentLocationStorageInfo = selectedLocationResult.LocationStorageInfo;
                    },
                        ExceptionLogger).DisposeWith(this);
            }
        }

        /// <summary>
        /// Exposes the base lookup field under a search-oriented name; setting it raises no change
        /// notification.
        /// </summary>
        public bool UseBeginWithSearch {
            get => enableLookup;
            set => enableLookup = value;
        }
        
        /// <summary>
        /// Same pattern for the base field that allows closed lookup values.
        /// </summary>
        public bool IncludeClosedItems
        {
            get => allowClosedLookupValues;
            set => allowClosedLookupValues = value;
        }
    }
}
