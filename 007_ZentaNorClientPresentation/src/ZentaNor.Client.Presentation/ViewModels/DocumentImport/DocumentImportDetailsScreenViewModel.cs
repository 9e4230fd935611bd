/*
 * Shows the failed items of a document import grouped by failure category and lets the user retry
 * or cancel them. Initialize must run first: it indexes the items by id, hooks their change events
 * and subscribes to the event stream's import status messages. Clear undoes that setup. Two
 * counters track how many items can be retried and how many are retrying, and the retry-all flags
 * and button visibility are derived from them. Each status message updates its item, moves it
 * between groups and removes it on success. When the last item is gone, the close command runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.ViewModels.GroupedList;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// Every group built in CreateGroups is a filter over the shared ItemSource, so an item's group
    /// follows its current FailureCategory.
    /// </summary>
    public class DocumentImportDetailsScreenViewModel : GroupedListBaseViewModel<FailedItemsGroupViewModel, FailedItemViewModel>
    {
        private readonly IImportSessionManager importSessionManager;
        private readonly IEventStream eventStream;
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private bool isRetrying;

        /// <summary>
        /// Maps ItemId to item so status messages can find their item. It stays null until the
        /// first Initialize, which is why the retry helpers read it through the null-conditional
        /// operator.
        /// </summary>
        private ConcurrentDictionary<Guid, FailedItemViewModel> itemsDictionary;
        private bool isRetryAllVisible;
        private bool isRetryingAll;
        /// <summary>
        /// Created in Initialize and disposed in both Clear and Dispose, so at most one
        /// subscription is live.
        /// </summary>
        private IDisposable documentImportStatusMessagesSubscription;

        /// <summary>
        /// Receives each item's retrying flag through FailedItemViewModelOnRetryingChanged, and the
        /// count it returns drives IsRetrying and IsRetryingAll.
        /// </summary>
        private ActiveItemsNumberCalculator activeRetryingItemsNumberCalculator;
        /// <summary>
        /// Seeded in Initialize with the number of items whose CanRetry is true, then adjusted by
        /// CanRetryChanged and by successful items. Its count decides IsRetryAllVisible.
        /// </summary>
        private ActiveItemsNumberCalculator canRetryItemsNumberCalculator;

        /// <summary>
        /// Used only in CreateGroups, to resolve a separate calculator for each group.
        /// </summary>
        private IInjectionContainer injectionContainer;

        public DocumentImportDetailsScreenViewModel(IExceptionLogger exceptionLogger,
            IImportSessionManager importSessionManager,
            IEventStream eventStream,
            INdFileExplorerAdapter fileExplorerAdapter,
            ActiveItemsNumberCalculator activeRetryingItemsNumberCalculator,
            ActiveItemsNumberCalculator canRetryItemsNumberCalculator,
            IInjectionContainer injectionContainer)
            : base(exceptionLogger)
        {
            this.importSessionManager = importSessionManager;
            this.eventStream = eventStream;
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.activeRetryingItemsNumberCalculator = activeRetryingItemsNumberCalculator;
            this.canRetryItemsNumberCalculator = canRetryItemsNumberCalculator;
            this.injectionContainer = injectionContainer;

            // This class only executes the command, passing the target group as its parameter,
            // from TryScrollToCategory.
            ScrollToViewCommand = ReactiveCommand.Create().DisposeWith(this);

            RetryAllCommand = ReactiveCommand.Create().DisposeWith(this);
            // The subscription is tied to this view model's lifetime through DisposeWith, like the
            // commands themselves.
            RetryAllCommand.SubscribeSafe(_ => OnRetryAll(), exceptionLogger).DisposeWith(this);

            CancelAllRetriesCommand = ReactiveCommand.Create().DisposeWith(this);
            CancelAllRetriesCommand.SubscribeSafe(_ => OnCancelAllRetries(), exceptionLogger).DisposeWith(this);

            // Executed with a null parameter once a success message empties ItemSource.
            CloseCommand = ReactiveCommand.Create().DisposeWith(this);
        }

        public IReactiveCommand<object> ScrollToViewCommand { get; }

        public IReactiveCommand<object> RetryAllCommand { get; }

        public IReactiveCommand<object> CancelAllRetriesCommand { get; }

        public IReactiveCommand<object> CloseCommand { get; }


        public bool IsRetrying
        {
            get => isRetrying;
            set => this.RaiseAndSetIfChanged(ref isRetrying, value);
        }

        public bool IsRetryingAll
        {
            get => isRetryingAll;
            set => this.RaiseAndSetIfChanged(ref isRetryingAll, value);
        }

        public bool IsRetryAllVisible
        {
            get => isRetryAllVisible;
            set => this.RaiseAndSetIfChanged(ref isRetryAllVisible, value);
        }

        /// <summary>
        /// Calling Clear first means a repeated Initialize detaches the previous items' handlers
        /// and the old subscription before anything new is attached. ToDictionary throws if two
        /// items share an ItemId.
        /// </summary>
        public override void Initialize(IEnumerable<FailedItemViewModel> itemSource)
        {
            Clear();

            itemsDictionary = new ConcurrentDictionary<Guid, FailedItemViewModel>(itemSource
                .ToDictionary(item => item.ItemId, item => item));
            // ConcurrentDictionary.Values is a snapshot, so the base receives a fixed collection
            // of the items.
            base.Initialize(itemsDictionary.Values);

            foreach (var item in itemsDictionary.Values)
            {
                item.RetryingChanged += FailedItemViewModelOnRetryingChanged;
                item.CanRetryChanged += FailedItemViewModelOnCanRetryChanged;
            }

            // For example, five items of which three have CanRetry set seed the counter with 3,
            // and the visibility check at the end then shows the retry-all button.
            canRetryItemsNumberCalculator.SetItemsCount(ItemSource.Count(item => item.CanRetry));

            // The subscription is made only after the dictionary and handlers are in place,
            // because the message handler reads itemsDictionary without a null check.
            documentImportStatusMessagesSubscription = eventStream.Of<DocumentImportStatusMessage>()
                .SubscribeSafe(OnDocumentImportStatusMessage, ExceptionLogger);

            InvalidateRetryAllVisibility();
        }

        /// <summary>
        /// Retries the items whose underlying Item has RescheduleManualRetry set, as a non-user
        /// action. Does nothing before Initialize or when no such item exists.
        /// </summary>
        public void RescheduleManualRetries()
        {
            var rescheduleItems = itemsDictionary?.Values.Where(model => model.Item.RescheduleManualRetry).ToList();
            if (rescheduleItems != null && rescheduleItems.Any())
            {
                // The retrying visual state is set before the request is sent, so the items show
                // as retrying straight away.
                foreach (var item in rescheduleItems)
                    item.SetRetryingVisualState(true);

                // Result waits synchronously for the current user id before the retry is
                // requested.
                importSessionManager.Retry(fileExplorerAdapter.GetCurrentUserId().Result, rescheduleItems.Select(item => item.ItemId), false);
            }
        }

        /// <summary>
        /// Sends again the items that are pending or running a retry, skipping any that are being
        /// cancelled. The visual state is left alone because these items already show as retrying.
        /// </summary>
        public void ResumeRetries()
        {
            var retryingOrPendingRetryingItems = itemsDictionary?.Values
                .Where(model => !model.IsCancelling && (model.IsPendingRetry || model.IsRetrying))
                .Select(item => item.ItemId)
                .ToList();

            if (retryingOrPendingRetryingItems != null && retryingOrPendingRetryingItems.Any())
            {
                importSessionManager.Retry(fileExplorerAdapter.GetCurrentUserId().Result,
                    retryingOrPendingRetryingItems, isUserAction: true);
            }
        }

        public void TryScrollToCategory(FailureCategory failureCategory)
        {
            // Comparing with true covers a group whose Items is null. When no non-empty group
            // matches the category, nothing scrolls.
            var group = Groups
                .FirstOrDefault(g => g.FailureCategory == failureCategory && g.Items?.Any() == true);
            if (group != null)
                ScrollToViewCommand.Execute(group);
        }

        /// <summary>
        /// Resets the screen to empty, and is also how Initialize starts over.
        /// </summary>
        public void Clear()
        {
            // The subscription is stopped first, so no status message arrives while the
            // collections are being emptied.
            documentImportStatusMessagesSubscription?.Dispose();
            documentImportStatusMessagesSubscription = null;

            IsRetrying = false;
            IsRetryingAll = false;
            IsRetryAllVisible = false;

            if (ItemSource != null)
            {
                // Handlers must be detached while ItemSource still holds the items, because it is
                // cleared further down and they could no longer be reached.
                ModifyItemSourceCollection(() =>
                {
                    foreach (var item in ItemSource)
                    {
                        item.RetryingChanged -= FailedItemViewModelOnRetryingChanged;
                        item.CanRetryChanged -= FailedItemViewModelOnCanRetryChanged;
                    }
                });
            }

            itemsDictionary?.Clear();
            Groups?.Clear();

            ModifyItemsCollection(() => { ItemsCollection.Clear(); });
            ModifyItemSourceCollection(() => { ItemSource?.Clear(); });

            // Both counters are reset so a later Initialize counts from zero.
            canRetryItemsNumberCalculator.ResetItemsCount();
            activeRetryingItemsNumberCalculator.ResetItemsCount();
        }

        public override void Dispose()
        {
            // The message subscription is stopped before the base class disposes the rest.
            documentImportStatusMessagesSubscription?.Dispose();
            documentImportStatusMessagesSubscription = null;

            base.Dispose();
        }

        /// <summary>
        /// Builds seven collapsed groups, one per FailureCategory, each with its own calculator
        /// from the container. CanRetry is true for generic errors, parent folder failures, invalid
        /// metadata and cancelled items, and false for invalid profile attributes and exhausted
        /// retries. The invalid item group leaves CanRetry at its default.
        /// </summary>
        protected override IReactiveList<FailedItemsGroupViewModel> CreateGroups()
        {
            return new ReactiveList<FailedItemsGroupViewModel>
            {
                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportUploadFailedGroupHeader,
                    "UploadFailedGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.GenericError,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    // FailureCategory is also stored on the group, because TryScrollToCategory and
                    // HandleFolderRetriesExhaustedMessage look groups up by it.
                    CanRetry = true, FailureCategory = FailureCategory.GenericError,
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportParentFolderFailureGroupHeader,
                    "ParentFolderFailedGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.ParentFolderFailedToCreate,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    CanRetry = true, FailureCategory = FailureCategory.ParentFolderFailedToCreate
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportInvalidMetadataGroupHeader,
                    "InvalidMetadataGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.InvalidMetadata,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    CanRetry = true, FailureCategory = FailureCategory.InvalidMetadata
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportInvalidProfileAttributesGroupHeader,
                    "InvalidProfileAttributesGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.InvalidProfileAttributes,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    CanRetry = false, FailureCategory = FailureCategory.InvalidProfileAttributes
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportInvalidItemsGroupHeader, "invalidItemsGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.InvalidItem,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    FailureCategory = FailureCategory.InvalidItem
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportCanceledGroupHeader, "CancelledItemsGroup",
                    ItemSource,
                    item => item.FailureCategory == FailureCategory.Canceled,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    CanRetry = true, FailureCategory = FailureCategory.Canceled
                },

                new FailedItemsGroupViewModel(
                    Client.Presentation.Properties.Resources.DocumentImportRetriesExhaustedGroupHeader,
                    "RetriesExhaustedItemsGroup", ItemSource,
                    item => item.FailureCategory == FailureCategory.RetriesExhausted,
                    importSessionManager,
                    fileExplorerAdapter,
                    injectionContainer.Resolve<ActiveItemsNumberCalculator>(),
                    collapsed: true)
                {
                    CanRetry = false, FailureCategory = FailureCategory.RetriesExhausted
                }
            };
        }

        /// <summary>
        /// IsRetryingAll is set before anything else, so FailedItemViewModelOnRetryingChanged keeps
        /// it true while the counts rise. Only non-empty groups are put into the retrying state.
        /// </summary>
        private void OnRetryAll()
        {
            IsRetryingAll = true;

            foreach (var group in Groups.Where(g => !g.IsEmpty))
            {
                group.SetRetryingState(true);
            }

            // Every item with CanRetry set is sent, whatever group it belongs to.
            var retryingOrPendingRetryingItems = ItemSource
                .Where(item => item.CanRetry)
                .Select(item => item.ItemId)
                .ToList();

            importSessionManager.Retry(fileExplorerAdapter.GetCurrentUserId().Result, retryingOrPendingRetryingItems,
                isUserAction: true);
        }

        /// <summary>
        /// Every group, including empty ones, leaves the retrying state before the session manager
        /// is told to cancel.
        /// </summary>
        private void OnCancelAllRetries()
        {
            foreach (var group in Groups)
            {
                group.SetRetryingState(false);
            }

            importSessionManager.CancelAllRetries();
        }

        /// <summary>
        /// The folder check runs before the dictionary lookup, because a folder's id need not be a
        /// key there and the lookup returns early for unknown ids.
        /// </summary>
        private void OnDocumentImportStatusMessage(DocumentImportStatusMessage message)
        {
            HandleFolderRetriesExhaustedMessage(message);

            if (!itemsDictionary.TryGetValue(message.Id, out var item))
                return;

            // A true result means the item's state changed. Removing and re-adding it raises
            // collection changes, so the category-filtered groups re-sort it, and visibility is
            // checked again.
            if (item.OnDocumentImportStatusMessage(message))
            {
                ModifyItemSourceCollection(() =>
                {
                    ItemSource.Remove(item);
                    ItemSource.Add(item);
                });
                InvalidateRetryAllVisibility();
            }

            // A finished item is unhooked and removed from both the dictionary and ItemSource, and
            // the retryable counter is passed false for it.
            if (message.Status == DocumentImportProgressStatus.SuccessfullyFinished)
            {
                if (itemsDictionary.TryRemove(message.Id, out item))
                {
                    item.RetryingChanged -= FailedItemViewModelOnRetryingChanged;
                    item.CanRetryChanged -= FailedItemViewModelOnCanRetryChanged;
                    canRetryItemsNumberCalculator.UpdateItemsCount(false);
                }

                ModifyItemSourceCollection(() => ItemSource.Remove(item));

                InvalidateRetryAllVisibility();
                // When the last item succeeds, the screen closes itself.
                if (ItemSource.Count == 0)
                {
                    CloseCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Handles a folder whose retries are exhausted: the files waiting on it in the
        /// parent-folder group are marked failed. Messages that are not failed, not for a folder,
        /// or carry another error code are ignored.
        /// </summary>
        private void HandleFolderRetriesExhaustedMessage(DocumentImportStatusMessage message)
        {
            if (message.Status != DocumentImportProgressStatus.Failed ||
                message.IsFolder != true || message.ErrorCode != ErrorCode.RetriesExhausted)
            {
                return;
            }

            var parentFolderRetriesExhaustedGroup = Groups
                .FirstOrDefault(group => group.FailureCategory == FailureCategory.ParentFolderFailedToCreate);

            if (parentFolderRetriesExhaustedGroup == null)
                return;

            // ToList takes a snapshot, because re-adding items to ItemSource inside the loop can
            // change the group's Items.
            foreach (var item in parentFolderRetriesExhaustedGroup.Items.ToList())
            {
                // Only items that list this folder among their FailedParents are affected. For
                // example, a folder id F matches an item whose FailedParents contains F.
                if (item.FailedParents?.Contains(message.Id) != true)
                {
                    continue;
                }

                var errorCode = ErrorCode.Unknown;
                var errorMessage = Client.Presentation.Properties.Resources.DocumentImportParentFolderFailureGroupHeader;

                // A synthetic failure message for the file, with ErrorCode.Unknown and the
                // parent-folder group header as its error text, is passed through the item's
                // normal message handling.
                var fileMessage = new DocumentImportStatusMessage
                {
                    Id = item.ItemId,
                    ErrorCode = errorCode,
                    Status = DocumentImportProgressStatus.Failed,
                    ErrorMessage = errorMessage,
                };

                if (item.OnDocumentImportStatusMessage(fileMessage))
                {
                    ModifyItemSourceCollection(() =>
                    {
                        ItemSource.Remove(item);
                        ItemSource.Add(item);
                    });
                }
            }

            // Runs once after the loop, even when no item matched.
            InvalidateRetryAllVisibility();
        }

        private void InvalidateRetryAllVisibility()
        {
            // For example, a retryable count of 0 hides the retry-all button and any positive
            // count shows it.
            IsRetryAllVisible = canRetryItemsNumberCalculator.GetItemsCount() > 0;
        }

        /// <summary>
        /// The item's new retrying flag goes to the calculator, and the returned count is used
        /// below.
        /// </summary>
        private void FailedItemViewModelOnRetryingChanged(object sender, bool arg)
        {
            var count = activeRetryingItemsNumberCalculator.UpdateItemsCount(arg);
            IsRetrying = count != 0;
            // Once IsRetryingAll is true it stays true until the count reaches 0. With four
            // retryable items, a returned count of 4 sets it, a later count of 3 keeps it, and 0
            // clears it.
            IsRetryingAll = (count != 0) && (count == canRetryItemsNumberCalculator.GetItemsCount() || IsRetryingAll);
        }

        /// <summary>
        /// Only the counter is updated here. IsRetryAllVisible is recomputed only where
        /// InvalidateRetryAllVisibility is called.
        /// </summary>
        private void FailedItemViewModelOnCanRetryChanged(object sender, bool canRetry)
        {
            canRetryItemsNumberCalculator.UpdateItemsCount(canRetry);
        }
    }
}
