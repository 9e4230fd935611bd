/*
 * Keeps the "recent" activity list as one flat collection in which date-range filter headers are
 * followed by their document rows while they are expanded. Each header owns its own list of
 * entries taken from the shared recent-documents source, and changes to those lists are turned
 * into inserts, removes and moves at offsets counted from the header's position. Messages from the
 * event stream are routed to the notification-area handler, which updates the source; the flat
 * list follows from there. Loading runs on a background scheduler with a cancellation token, and a
 * one-second timer renames the weekday headers and resets the source when the date changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter.MessageHandling;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ReactiveUI;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    public class GroupedByDateNotificationsViewModel : BaseNotificationAreaDocumentListViewModel
    {
        private const string TodayFilterItemAutomationId = "TodayFilterItem";
        private const string YesterdayFilterItemAutomationId = "YesterdayFilterItem";
        private const string LastWeekFilterItemAutomationId = "LastWeekFilterItem";
        private const string OlderThanTwoWeeksFilterItemAutomationId = "OlderThanTwoWeeksFilterItem";
        /// <summary>
        /// Shared source of all recent entries; every filter item is built over its Entries, and
        /// its Reset events are handled in SourceCollectionChanged.
        /// </summary>
        private readonly IRecentDocumentsDataSource recentDocumentsDataSource;
        private readonly IDateTimeHelper dateTimeHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream eventStream;
        private readonly INotificationAreaMessageHandlerFacade notificationAreaMessageHandler;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly ICheckoutListAdapter checkoutListAdapter;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IScheduler asyncSchedulerInstance;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDialogFactory dialogFactory;
        /// <summary>
        /// Day the weekday headers were last named for; GetDayOfWeek counts back from it, and the
        /// timer compares it with today to notice a date change.
        /// </summary>
        private DateTime lastResetDate;
        /// <summary>
        /// Subscription of the background load in progress, disposed when loading is cancelled or
        /// restarted.
        /// </summary>
        private IDisposable documentsListSubscription;
        /// <summary>
        /// Source of the token for the current load; CancelDocumentListLoading replaces it so each
        /// new load starts with a token that is not yet cancelled.
        /// </summary>
        private CancellationTokenSource loadingCancellationSource;

        public GroupedByDateNotificationsViewModel(
            IRecentDocumentsDataSource recentDocumentsDataSource,
            IExceptionLogger exceptionLogger,
            IDateTimeHelper dateTimeHelper,
            IDocumentStatusesAdapter documentStatusesAdapter,
            ICheckoutListAdapter checkoutListAdapter,
            IEchoingDataAdapter echoingDataAdapter,
            IUserAdapter userAdapter,
            IEventStream eventStream,
            INotificationAreaMessageHandlerFacade notificationAreaMessageHandler,
            IEchoingServiceAdapter echoingServiceAdapter,
            IDialogFactory dialogFactory,
            IScheduler asyncSchedulerInstance)
             : base(eventStream, exceptionLogger)
        {
            this.dateTimeHelper = dateTimeHelper;
            this.exceptionLogger = exceptionLogger;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.checkoutListAdapter = checkoutListAdapter;
            this.echoingDataAdapter = echoingDataAdapter;
            this.userAdapter = userAdapter;
            this.eventStream = eventStream;
            this.notificationAreaMessageHandler = notificationAreaMessageHandler;
            this.dialogFactory = dialogFactory;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.recentDocumentsDataSource = recentDocumentsDataSource;
            this.recentDocumentsDataSource.Entries.CollectionChanged += SourceCollectionChanged;

            loadingCancellationSource = new CancellationTokenSource();
            ActivityCenterTabName = Resources.RecentTabName;
            ActivityCenterTabType = ActivityCenterTab.Recents;
            ShowRefreshButton = false;
            // Must be set before the weekday loop below, because GetDayOfWeek reads lastResetDate
            // to name those headers.
            lastResetDate = dateTimeHelper.Today;

            FilterItems = new ReactiveList<NotificationsFilterViewModel>();
            // Flat list shown by the view: headers and, under each expanded header, its document
            // rows; the main-thread scheduler is passed in so changes can be raised for the UI.
            ItemsCollection = new SynchronizedObservableCollection<ReactiveObject>(RxApp.MainThreadScheduler);

            // FilterItems order is relied on later: index 0 is today, 1 yesterday, 2 to 6 the
            // named weekdays, 7 last week and 8 older, so ResetFilters can address weekday headers
            // by days-before-today.
            FilterItems.Add(new NotificationsFilterViewModel(
                Resources.OrderByDateToday,
                TodayFilterItemAutomationId,
                diff => diff <= 0, 
                recentDocumentsDataSource.Entries,
                dateTimeHelper));

            FilterItems.Add(new NotificationsFilterViewModel(
                Resources.OrderByDateYesterday,
                YesterdayFilterItemAutomationId, 
                diff => diff == 1, 
                recentDocumentsDataSource.Entries,
                dateTimeHelper));

            // Adds one header for each of the five days from two to six days back; the buckets
            // together cover every value with no overlap: <=0, 1, 2 to 6, 7 to 13, >=14.
            for (int dayIndex = 2; dayIndex < 7; dayIndex++)
            {
                // A for-loop variable is one variable shared by all iterations, so without this
                // copy every predicate would read dayIndex after the loop ends (7) and no entry
                // would match.
                int daysBeforeToday = dayIndex;
                // For example, if lastResetDate is a Wednesday, dayIndex 2 gives the resource
                // string stored under the key "Monday".
                var dayOfWeek = GetDayOfWeek(dayIndex);
                FilterItems.Add(new NotificationsFilterViewModel(
                    dayOfWeek, 
                    dayOfWeek + "FilterItem", 
                    diff => diff == (daysBeforeToday), 
                    recentDocumentsDataSource.Entries, 
                    dateTimeHelper));
            }

            FilterItems.Add(new NotificationsFilterViewModel(
                Resources.OrderByDateLastWeek,
                LastWeekFilterItemAutomationId, 
                diff => 7 <= diff && diff < 14,
                recentDocumentsDataSource.Entries, 
                dateTimeHelper));

            FilterItems.Add(new NotificationsFilterViewModel(
                Resources.OrderByDateOlderThanTwoWeeks,
                OlderThanTwoWeeksFilterItemAutomationId, 
                diff => 14 <= diff, 
                recentDocumentsDataSource.Entries,
                dateTimeHelper));

            // Each header is watched twice: its entry list for row changes and its IsExpanded flag
            // for showing or hiding all of its rows.
            foreach (var filterItem in FilterItems)
            {
                filterItem.Entries.CollectionChanged += EntriesCollectionChanged;
                
                filterItem.ObservableForProperty(i => i.IsExpanded)
                    .SubscribeUISafe(value => ExpandCollapseFilterItem(filterItem, value.Value), exceptionLogger)
                    .DisposeWith(this);
            }

            // Only the headers are added at first; rows are inserted when a header is expanded or
            // its entries change while expanded.
            ItemsCollection.AddRange(FilterItems);
            
            recentDocumentsDataSource.WhenAnyValue(context => context.Entries.IsEmpty)
                .Select(isEmpty => isEmpty)
                .SubscribeUISafe(listIsEmpty => IsEmpty = listIsEmpty, exceptionLogger)
                .DisposeWith(this);

            // Uploaded, Recovered and Error go to the upload handler here, and the other statuses
            // go to the version handler below; the two filters are exact opposites, so each upload
            // message reaches one handler.
            this.eventStream.Of<VersionUploadProgressNotificationMessage>()
                .Where(message => message.SaveStatus == SaveStatus.Uploaded || message.SaveStatus == SaveStatus.Recovered || message.SaveStatus == SaveStatus.Error)
                .SubscribeUISafe(notificationAreaMessageHandler.HandleUploadProgressMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<VersionWaitingForConnectionStateMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleWaitingForConnectionMessage, this.exceptionLogger)
                .DisposeWith(this);

            // Opened and closed messages are merged under their shared interface so one handler
            // sees them in arrival order.
            this.eventStream.Of<VersionOpenedNotificationMessage>()
                .Merge<IVersionOpenStateMessage>(this.eventStream.Of<VersionClosedNotificationMessage>())
                .SubscribeUISafe(this.notificationAreaMessageHandler.HandleOpenStateMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DocumentOrVersionDeletedOnServerMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleDocumentOrVersionDeletedOnServerMessage, this.exceptionLogger)
                .DisposeWith(this);

            Observable.Merge<IVersionNotificationMessage>(
                    this.eventStream.Of<VersionInfoNotificationMessage>(),
                    this.eventStream.Of<VersionUploadProgressNotificationMessage>()
                        .Where(message => message.SaveStatus != SaveStatus.Uploaded && message.SaveStatus != SaveStatus.Recovered && message.SaveStatus != SaveStatus.Error),
                    this.eventStream.Of<VersionDownloadNotificationMessage>())
                .SubscribeUISafe(notificationAreaMessageHandler.HandleVersionNotificationMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<VersionDeletedByDlpNotificationMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleVersionNotificationMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DocumentDeletedFromEchoMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleDocumentDeletedFromEchoMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DocumentDoesNotExistMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleDocumentDoesNotExistMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DeleteDocumentVersionMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleDeleteDocumentVersionMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DocumentStatusMessage>()
                .SubscribeUISafe(notificationAreaMessageHandler.HandleDocumentStatusMessage, this.exceptionLogger)
                .DisposeWith(this);

            this.eventStream.Of<DocumentCheckInNotificationMessage>()
                .SubscribeUISafe(CheckInDocument, this.exceptionLogger)
                .DisposeWith(this);

            // Checks every second whether the day has changed since the last reset; it resets only
            // once per change because ResetFilters updates lastResetDate.
            Observable.Timer(DateTimeOffset.Now, TimeSpan.FromSeconds(1))
                .Where(_ => lastResetDate != dateTimeHelper.Today)
                .SubscribeUISafe(_ => ResetFilters(), exceptionLogger)
                .DisposeWith(this);
            
            // The list counts as loading until DocumentListLoaded or CancelDocumentListLoading
            // clears the flag.
            IsDocumentCollectionLoading = true;
        }

        public IReactiveList<NotificationsFilterViewModel> FilterItems { get; private set; }
        public SynchronizedObservableCollection<ReactiveObject> ItemsCollection { get; private set; }

        /// <summary>
        /// Checks in a closed document. Unless forced, it needs a matching recent entry and echo
        /// record for the current user, and asks the user while the local file is locked; a forced
        /// check-in uses the path from the message as it is.
        /// </summary>
        private void CheckInDocument(DocumentCheckInNotificationMessage message)
        {
            DocumentEchoInfo documentEchoInfo = null;
            if (!message.ForceCheckIn)
            {
                var documentViewModel = GetDocument(message.EnvelopeId, message.VersionNumber);
                // A document that is not in the recent list is skipped with no message.
                if (documentViewModel == null)
                    return;

                // Blocks on the user id task and takes only the first echo record for this
                // envelope and version.
                documentEchoInfo = echoingDataAdapter.ReadByIdAndVersion(userAdapter.GetCurrentUserId().Result, message.EnvelopeId, message.VersionNumber).FirstOrDefault();
                if (documentEchoInfo == null)
                {
                    dialogFactory.ShowMessageBox(string.Format(Resources.NotificationAreaCheckInFileNotFoundMessage, documentViewModel.Document.Name, documentViewModel.Extension, documentViewModel.VersionNumber),
                        Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Repeats until the file is free: OK checks again, while Cancel or closing the box
                // (Cancel is the default) stops the check-in.
                while (ExceptionHelper.IsFileLocked(documentEchoInfo.LocalFileName, 0))
                {
                    if (dialogFactory.ShowMessageBox(string.Format(Resources.NotificationAreaCheckInDocumentIsLockedMessage, documentViewModel.Document.Name, documentViewModel.Extension, documentViewModel.VersionNumber),
                           Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                        return;
                }
            }

            // documentEchoInfo is null only on the forced path, so the message's FilePath is used
            // there; the third argument is true only when the check-in was not forced.
            echoingServiceAdapter.ProcessDocumentClosure(documentEchoInfo?.LocalFileName ?? message.FilePath, true, !message.ForceCheckIn, false, false, false, null, false, false);
        }

        /// <summary>
        /// The entries are copied first so the list cannot change while rows are inserted under the
        /// header or removed one by one by reference.
        /// </summary>
        private void ExpandCollapseFilterItem(NotificationsFilterViewModel filterItem, bool isExpanded)
        {
            ModifyItemsCollection(() =>
            {
                lock (ItemsCollection.ItemsLock)
                {
                    var items = filterItem.Entries.ToList();
                    if (isExpanded)
                        InsertItems(filterItem, items, GetParentItemIndex(filterItem));
                    else
                        RemoveItemsFromCollection(items);
                }
            });
        }

        /// <summary>
        /// Only a Reset of the whole source matters here: every document row is removed from the
        /// flat list and headers stay, leaving the per-filter Reset handling to insert rows again.
        /// </summary>
        private void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ModifyItemsCollection(() =>
                {
                    lock (ItemsCollection.ItemsLock)
                    {
                        // ToList takes a snapshot, since removing while enumerating
                        // ItemsCollection itself would break the enumeration.
                        RemoveItemsFromCollection(ItemsCollection.Where(i => i is DocumentVersionNotificationViewModel).ToList());
                    }
                });
            }
        }

        /// <summary>
        /// Maps a change in one filter's entry list to the flat list. Offsets are added to the
        /// index just past the header, which holds because a header's rows sit right after it and
        /// in the same order as its entries.
        /// </summary>
        private void EntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var filterItem = GetFilterItem(sender);
                            // For example, a header at index 3 with NewStartingIndex 2 gives
                            // position 3 + 1 + 2 = 6; InsertItems does nothing if the header is
                            // collapsed.
                            InsertItems(filterItem, e.NewItems.Cast<DocumentVersionNotificationViewModel>().ToList(), GetParentItemIndex(filterItem) + e.NewStartingIndex);
                        }
                    });

                    break;
                }

                case NotifyCollectionChangedAction.Remove:
                {
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var filterItem = GetFilterItem(sender);
                            // A collapsed header has no rows in the flat list, so there is nothing
                            // to remove.
                            if (filterItem.IsExpanded)
                                RemoveItemsByIndex(GetParentItemIndex(filterItem) + e.OldStartingIndex);
                        }
                    });

                    break;
                }

                case NotifyCollectionChangedAction.Reset:
                {
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var filterItem = GetFilterItem(sender);
                            // The whole derived list is inserted right after the header; rows from
                            // before are not removed here.
                            InsertItems(filterItem, (sender as IReactiveDerivedList<DocumentVersionNotificationViewModel>).ToList(), GetParentItemIndex(filterItem));
                        }
                    });

                    break;
                }

                case NotifyCollectionChangedAction.Move:
                {
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var filterItem = GetFilterItem(sender);
                            var filterItemIndex = GetParentItemIndex(filterItem);
                            MoveItems(filterItem, filterItemIndex + e.OldStartingIndex, filterItemIndex + e.NewStartingIndex);
                        }
                    });

                    break;
                }

                // Replace is ignored, so the flat list keeps whatever rows it had at those
                // positions.
                case NotifyCollectionChangedAction.Replace:
                    break;
            }
        }

        /// <summary>
        /// Matches by reference on the entry list that raised the event; gives null if no header
        /// owns it.
        /// </summary>
        private NotificationsFilterViewModel GetFilterItem(object entriesCollection) => FilterItems.FirstOrDefault(i => i.Entries == entriesCollection);

        /// <summary>
        /// Index of the first row under the header, not of the header itself; IndexOf gives -1 for
        /// a missing header, so this would return 0.
        /// </summary>
        private int GetParentItemIndex(NotificationsFilterViewModel filterItem) => ItemsCollection.IndexOf(filterItem) + 1;
        

        /// <summary>
        /// Moves a row within an expanded header, and only if the source position really holds a
        /// document row and not a header.
        /// </summary>
        private void MoveItems(NotificationsFilterViewModel parentFilterItem, int oldIndex, int newIndex)
        {
            if (!parentFilterItem.IsExpanded)
                return;

            if (ItemsCollection[oldIndex] is DocumentVersionNotificationViewModel)
            {
                if (parentFilterItem.IsExpanded)
                {
                    ItemsCollection.Move(oldIndex, newIndex);
                }
                else
                {
                    RemoveItemsByIndex(oldIndex);
                }
            }
        }

        /// <summary>
        /// Rows go in one after another from startingIndex, so they keep the order of the list
        /// passed in; nothing is inserted under a collapsed header.
        /// </summary>
        private void InsertItems(NotificationsFilterViewModel parentFilterItem, List<DocumentVersionNotificationViewModel> itemsToInserting, int startingIndex)
        {
            foreach (DocumentVersionNotificationViewModel item in itemsToInserting)
            {
                if (parentFilterItem.IsExpanded)
                {
                    ItemsCollection.Insert(startingIndex, item);
                    startingIndex++;
                }
            }
        }

        /// <summary>
        /// A wrong index is logged with the list size and the index rather than thrown, so one bad
        /// offset does not stop the event handling.
        /// </summary>
        private void RemoveItemsByIndex(int itemIndex)
        {
            try
            {
                ItemsCollection.RemoveAt(itemIndex);
            }
            catch (ArgumentOutOfRangeException e)
            {
                exceptionLogger.Log(new ArgumentOutOfRangeException($"Exception on removing document from activity list. Number of items in activity center: {ItemsCollection?.Count}, index of item for removing: {itemIndex}.", e));
            }
        }

        /// <summary>
        /// Removes by reference, so items that are not in the list are simply passed over.
        /// </summary>
        private void RemoveItemsFromCollection(IEnumerable<ReactiveObject> itemsToRemove)
        {
            foreach (var item in itemsToRemove)
            {
                ItemsCollection.Remove(item);
            }
        }

        /// <summary>
        /// Looks up the localised day name using the English DayOfWeek name as the resource key,
        /// counting back from lastResetDate rather than the current date.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private string GetDayOfWeek(int daysBeforeToday)
            => Resources.ResourceManager.GetString(lastResetDate.AddDays(-daysBeforeToday).DayOfWeek.ToString(), Resources.Culture);

        /// <summary>
        /// Runs when the date changes: renames headers 2 to 6 for the new day, then resets the
        /// source so every entry can be sorted into a header again.
        /// </summary>
        private void ResetFilters()
        {
            ModifyItemsCollection(() =>
            {
                lock (ItemsCollection.ItemsLock)
                {
                    // Set first, because GetDayOfWeek below counts back from it.
                    lastResetDate = dateTimeHelper.Today;

                    for (int daysBeforeToday = 2; daysBeforeToday < 7; daysBeforeToday++)
                    {
                        var dayOfWeek = GetDayOfWeek(daysBeforeToday);

                        // The loop index is also the FilterItems index because today and yesterday
                        // fill positions 0 and 1; headers are upper-cased here.
                        FilterItems[daysBeforeToday].Header = dayOfWeek.ToUpper();
                        FilterItems[daysBeforeToday].AutomationId = dayOfWeek + "FilterItem";
                    }

                    recentDocumentsDataSource.Entries.Reset();
                }
            });
        }

        /// <summary>
        /// Runs on the UI after a background load. A cancelled load leaves IsEmpty unchanged, but
        /// the finally block clears the loading flag either way.
        /// </summary>
        private void DocumentListLoaded(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                IsEmpty = recentDocumentsDataSource.Entries.IsEmpty;
            }
            finally
            {
                IsDocumentCollectionLoading = false;
            }
        }

        /// <summary>
        /// Sends stored state to the handler in three passes: document names, then versions with
        /// any save status, then documents still open. TakeWhile stops a pass at the first item
        /// seen after cancellation.
        /// </summary>
        private void LoadDocumentsStatuses(IEnumerable<DocumentStatusInfo> documentsStatuses, IEnumerable<DocumentVersionStatusInfo> documentsVersinsStatuses,
            IEnumerable<CheckedOutDocInfo> checkedOutDocumentsInfo, CancellationToken cancellationToken)
        {
            foreach (var info in documentsStatuses.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                notificationAreaMessageHandler.HandleDocumentInfoNotificationMessage(new DocumentInfoNotificationMessage
                {
                    EnvelopeId = info.EnvelopeId,
                    Identifier = info.Identifier,
                    Name = info.Name
                });
            }

            foreach (var versionInfo in documentsVersinsStatuses.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                notificationAreaMessageHandler.HandleVersionNotificationMessage(new VersionInfoNotificationMessage
                {
                    EnvelopeId = versionInfo.EnvelopeId,
                    Extension = versionInfo.Extension,
                    LocalTicks = versionInfo.LocalTicks,
                    VersionNumber = versionInfo.VersionNumber,
                    VersionLabel = versionInfo.VersionLabel
                });

                // Versions with no save status get only the info message; the rest also get an
                // upload message that asks for no pushed notification.
                if (versionInfo.SaveStatus != SaveStatus.None)
                {
                    notificationAreaMessageHandler.HandleUploadProgressMessage(new VersionUploadProgressNotificationMessage(
                        versionInfo.EnvelopeId,
                        versionInfo.VersionNumber,
                        versionInfo.VersionLabel,
                        versionInfo.SaveStatus,
                        versionInfo.LocalTicks,
                        versionInfo.LastUploadDate,
                        versionInfo.BackupFileName)
                    {
                        ShouldPushUploadNotification = false,
                        UploadFailureReason = versionInfo.UploadFailureReason
                    });
                }
            }

            // Closed checkouts are skipped; the opened time is stored in UTC ticks and turned into
            // local ticks for the message.
            foreach (var checkedOutInfo in checkedOutDocumentsInfo.Where(c => !c.IsClosed).TakeWhile(_ => !cancellationToken.IsCancellationRequested))
            {
                notificationAreaMessageHandler.HandleOpenStateMessage(new VersionOpenedNotificationMessage
                {
                    EnvelopeId = checkedOutInfo.DocumentId,
                    VersionNumber = checkedOutInfo.Version,
                    VersionLabel = checkedOutInfo.VersionLabel,
                    LocalTicks = dateTimeHelper.ConvertUTCToLocalTicks(checkedOutInfo.OpenedUtcTicks),
                    IsReadOnly = checkedOutInfo.IsReadOnly
                });
            }
        }

        public override string TabButtonTooltip => Resources.RecentTabName;

        /// <summary>
        /// Cancels any earlier load first, which also clears the source and makes a fresh token
        /// source, then does the blocking reads on asyncSchedulerInstance and passes the token back
        /// to DocumentListLoaded on the UI.
        /// </summary>
        public override void StartDocumentsListLoading()
        {
            CancelDocumentListLoading();
            // The token is read after the cancel call so it comes from the new, uncancelled
            // source.
            var token = loadingCancellationSource.Token;
            IsDocumentCollectionLoading = true;

            documentsListSubscription = Observable.Start(() =>
            {
                if (token.IsCancellationRequested)
                {
                    return token;
                }

                var documentsStatuses = documentStatusesAdapter.GetProcessedDocumentsStatuses();
                var documentsVersinsStatuses = documentStatusesAdapter.GetProcessedVersionsStatuses();
                var checkedOutDocumentsInfo = checkoutListAdapter.GetAllOpened();

                LoadDocumentsStatuses(documentsStatuses, documentsVersinsStatuses, checkedOutDocumentsInfo, token);

                // The echo-folder check runs only in offline mode and only if the load was not
                // cancelled.
                if (!token.IsCancellationRequested && !IsOnlineMode)
                {
                    UpdateEchoExistenceInfo();
                }

                return token;
            }, asyncSchedulerInstance)
            .SubscribeUISafe(DocumentListLoaded, exceptionLogger);
        }

        /// <summary>
        /// Order matters: the subscription is dropped first, then the token is cancelled before
        /// disposing, since a disposed source cannot be cancelled; a new source is then ready for
        /// the next load.
        /// </summary>
        public override void CancelDocumentListLoading()
        {
            documentsListSubscription?.Dispose();
            loadingCancellationSource?.Cancel();
            loadingCancellationSource?.Dispose();
            loadingCancellationSource = new CancellationTokenSource();
            // Clears all entries, so a restart begins from an empty list.
            recentDocumentsDataSource.Clear();
            IsDocumentCollectionLoading = false;
        }

        /// <summary>
        /// Asks the echoing store which recent entries exist for the current user, blocking on the
        /// user id, and marks them; entries that match no result keep their old values.
        /// </summary>
        public override void UpdateEchoExistenceInfo()
        {
            var currentUserId = userAdapter.GetCurrentUserId().Result;
            // The query is lazy and is built from Entries as they are when the adapter enumerates
            // it.
            var echoExistenceValidationInfo =
                recentDocumentsDataSource.Entries.Select(entry => new DocumentEchoExistanceSearchCriteria()
                {
                    DocumentId = entry.EnvelopeId,
                    Version = entry.VersionNumber
                });

            foreach (var info in echoingDataAdapter.CheckDocumentsEchoExistance(currentUserId, echoExistenceValidationInfo))
            {
                var entry = recentDocumentsDataSource.Entries.FirstOrDefault(e => e.EnvelopeId == info.DocumentId && e.VersionNumber == info.Version);
                if (entry != null)
                {
                    // Any entry with a result is set to open in offline mode, whatever the
                    // existence value is.
                    entry.ExistsInEchoFolder = info.ExistsInDb;
                    entry.UseOnlineModeForOpening = false;
                }
            }
        }

        /// <summary>
        /// Document info is handed to the shared handler, the same path used while loading.
        /// </summary>
        protected override void HandleDocumentInfoMessage(DocumentInfoNotificationMessage documentInfoNotificationMessage)
        {
            notificationAreaMessageHandler.HandleDocumentInfoNotificationMessage(documentInfoNotificationMessage);
        }

        /// <summary>
        /// One name view model for each entry of the envelope, so a document with several versions
        /// gives several items.
        /// </summary>
        protected override List<DocumentNameViewModel> GetDocumentNameViewModels(string envelopeId)
        {
            return recentDocumentsDataSource.Entries.Where(i => i.EnvelopeId == envelopeId).Select(i => i.DocumentNameViewModel).ToList();
        }

        /// <summary>
        /// Gives the first entry with this envelope id and version number, or null if none.
        /// </summary>
        public DocumentVersionNotificationViewModel GetDocument(string envelopeId, int versionNumber) =>
            recentDocumentsDataSource.Entries.FirstOrDefault(e => e.EnvelopeId == envelopeId && e.VersionNumber == versionNumber);

        /// <summary>
        /// Passed straight to the source, which reorders its entries; the headers then see the
        /// changes through their own entry lists.
        /// </summary>
        public override void SetMaxItemsNumberAndReorderElements(int newMaxItemsNumber)
        {
            recentDocumentsDataSource.Entries.SetMaxItemsNumberAndReorderElements(newMaxItemsNumber);
        }
    }
}
