/*
 * Shows the tab that lists locally cached document versions. StartDocumentsListLoading cancels any
 * earlier load and reads the cached documents and the last synchronization result on the async
 * scheduler. It then merges the documents into ItemsCollection through ModifyDocumentRecord, which
 * either adds a new item or updates the item matched by identifier and version. After loading,
 * messages from the event stream keep the list current: update messages go through the same merge,
 * delete messages remove the matching item, and synchronization result messages overwrite
 * LastSynchronizationResult. RefreshCommand starts a synchronization on the async scheduler and is
 * enabled only while nothing is loading or synchronizing and the client is online.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Tools;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    public class CachedDocumentsListViewModel : BaseNotificationAreaDocumentListViewModel
    {
        private readonly ILocalCachedDocumentsAdapter localCachedDocumentsAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IScheduler asyncSchedulerInstance;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IPredictedDocumentCaching predictedDocumentCaching;
        private readonly IPredictionLocalCachingSynchronizationAdapter predictionLocalCachingSynchronizationAdapter;
        private readonly IEventStream eventStream;

        private IDisposable documentsListLoadingSubscription;
        private bool isSynchronizationInProgress;
        private PredictionLocalCachingSynchronizationResult lastSynchronizationResult;
        /// <summary>
        /// Replaced on every load; the token captured by a load is checked in DocumentListLoaded so
        /// that a superseded load stops adding items.
        /// </summary>
        private CancellationTokenSource loadingCancelationSource;


        public CachedDocumentsListViewModel(ILocalCachedDocumentsAdapter localCachedDocumentsAdapter,
            ViewModelFactory viewModelFactory,
            IExceptionLogger exceptionLogger,
            IEventStream eventStream,
            IPredictedDocumentCaching predictedDocumentCaching,
            IScheduler asyncSchedulerInstance,
            IPredictionLocalCachingSynchronizationAdapter predictionLocalCachingSynchronizationAdapter)
            : base(eventStream, exceptionLogger)
        {
            this.localCachedDocumentsAdapter = localCachedDocumentsAdapter;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.predictedDocumentCaching = predictedDocumentCaching;
            this.eventStream = eventStream;
            this.predictionLocalCachingSynchronizationAdapter = predictionLocalCachingSynchronizationAdapter;
            // Created up front so CancelDocumentListLoading can call Cancel even before any load
            // has started.
            loadingCancelationSource = new CancellationTokenSource();
            ItemsCollection = new SynchronizedObservableCollection<CachedDocumentVersionListItemViewModel>(RxApp.MainThreadScheduler);
            ActivityCenterTabName = Properties.Resources.CachedTabName;
            ActivityCenterTabType = ActivityCenterTab.Cache;
            ShowRefreshButton = true;
            // Read once at construction; a later change of the caching setting does not change
            // visibility here.
            IsVisible = predictedDocumentCaching.IsPredictedDocumentCachingEnabled;
            // Starting as true keeps RefreshCommand disabled until the first load finishes.
            IsDocumentCollectionLoading = true;
            // Enabled only when all three hold; for example, during a load or while a
            // synchronization runs the command is disabled even when online.
            RefreshCommand = ReactiveCommand.Create(
               this.WhenAnyValue(
                    vm => vm.IsDocumentCollectionLoading,
                    vm => vm.IsSynchronizationInProgress,
                    vm => vm.IsOnlineMode,
                    (isloading, isSynchronizing, isOnlineMode) => !isloading && !isSynchronizing && isOnlineMode)).OnExecuteCompletedSafe(tab => RefreshDocumentsList(), exceptionLogger);

            eventStream
                .Of<CachedDocumentUpdateInfoMessage>()
                .SubscribeUISafe(ProcessCachedDocumentUpdateInfoMessage, exceptionLogger)
                .DisposeWith(this);

            eventStream
                .Of<CachedDocumentDeleteMessage>()
                .SubscribeUISafe(ProcessCachedDocumentDeleteMessage, exceptionLogger)
                .DisposeWith(this);

            // Overwrites the result at any time, including during a load, in which case
            // DocumentListLoaded sets it again from the value the load read.
            eventStream
                .Of<CachedDocumentsSynchronizationResultMessage>()
                .SubscribeUISafe(message => LastSynchronizationResult = message.SynchronizationResult, exceptionLogger)
                .DisposeWith(this);
        }

        public SynchronizedObservableCollection<CachedDocumentVersionListItemViewModel> ItemsCollection { get; private set; }

        public PredictionLocalCachingSynchronizationResult LastSynchronizationResult
        {
            get => lastSynchronizationResult;
            set => this.RaiseAndSetIfChanged(ref lastSynchronizationResult, value);
        }

        public bool IsSynchronizationInProgress
        {
            get => isSynchronizationInProgress;
            set => this.RaiseAndSetIfChanged(ref isSynchronizationInProgress, value);
        }

        /// <summary>
        /// Disposing the subscription drops the callback of a load that has not delivered yet, and
        /// cancelling the token stops a callback that is already adding items. Then each item is
        /// disposed and the list is cleared under ItemsLock.
        /// </summary>
        public override void CancelDocumentListLoading()
        {
            documentsListLoadingSubscription?.Dispose();
            loadingCancelationSource.Cancel();

            lock (ItemsCollection.ItemsLock)
            {
                foreach (var item in ItemsCollection)
                {
                    item.Dispose();
                }

                ItemsCollection.Clear();
            }
        }

        public override string TabButtonTooltip => Properties.Resources.CachedTabName;

        public override void StartDocumentsListLoading()
        {
            // Cancelling first keeps a previous load from adding items after the list is cleared
            // for this one.
            CancelDocumentListLoading();

            loadingCancelationSource = new CancellationTokenSource();
            var token = loadingCancelationSource.Token;
            IsDocumentCollectionLoading = true;
            // Reset to Unknown until the new load delivers the stored result.
            LastSynchronizationResult = PredictionLocalCachingSynchronizationResult.Unknown;

            // ToList forces the enumeration on the background scheduler rather than on the UI
            // thread; the token travels with the result so the callback can tell whether this load
            // was superseded.
            documentsListLoadingSubscription = Observable
                .Start(() => Tuple.Create(
                        localCachedDocumentsAdapter
                            .GetDocumentsInfo()
                            .ToList(),
                        predictionLocalCachingSynchronizationAdapter
                            .GetLastSynchronizationResult(),
                        token),
                    asyncSchedulerInstance)
                .SubscribeUISafe(
                    loadinResult => DocumentListLoaded(loadinResult.Item1, loadinResult.Item2, loadinResult.Item3),
                    exceptionLogger);
        }

        public override void RefreshDocumentsList()
        {
            // Setting the flag disables RefreshCommand until StartSynchronization returns and the
            // callback clears it.
            IsSynchronizationInProgress = true;
            Observable
                .Start(() => { predictedDocumentCaching.StartSynchronization(false); }, asyncSchedulerInstance)
                .SubscribeUISafe(_ => { IsSynchronizationInProgress = false; }, exceptionLogger);
        }

        /// <summary>
        /// Renames every item whose envelope id matches, so all cached versions of one envelope get
        /// the new name.
        /// </summary>
        protected override void HandleDocumentInfoMessage(DocumentInfoNotificationMessage documentInfoNotificationMessage)
        {
            foreach (var item in ItemsCollection
                ?.Where(
                    i => string.Equals(i.EnvelopeId, documentInfoNotificationMessage.EnvelopeId)
                ))
            {
                item.Name = documentInfoNotificationMessage.Name;
            }
        }

        /// <summary>
        /// Returns the name view models of all items in the envelope, or an empty list when none
        /// match.
        /// </summary>
        protected override List<DocumentNameViewModel> GetDocumentNameViewModels(string envelopeId)
        {
            return ItemsCollection
                .Where(i => i.EnvelopeId == envelopeId)
                .Select(i => i.DocumentNameViewModel)
                .ToList();
        }

        // messages from  local cache handling

        private void ProcessCachedDocumentUpdateInfoMessage(CachedDocumentUpdateInfoMessage message)
        {
            // ModifiedDate holds a tick count as text and is parsed with long.Parse, which throws
            // on non-numeric text; the message's synchronization flag decides whether an existing
            // item shows progress and is disabled.
            ModifyDocumentRecord(message.LocalCachedDocumentInfo.EnvelopId, message.LocalCachedDocumentInfo.Identifier, 
                message.LocalCachedDocumentInfo.DocumentName, message.LocalCachedDocumentInfo.Version, message.LocalCachedDocumentInfo.VersionLabel, 
                message.LocalCachedDocumentInfo.VersionExtension, long.Parse(message.LocalCachedDocumentInfo.ModifiedDate), message.IsSynchronizationInProgress);
        }

        private void ProcessCachedDocumentDeleteMessage(CachedDocumentDeleteMessage message)
        {
            // Items are keyed by identifier and version number, not by envelope id.
            var documentVersionListItemViewModel =
                ItemsCollection.FirstOrDefault(i => i.Identifier == message.Identifier && i.VersionNumber == message.Version);

            if (documentVersionListItemViewModel != null)
            {
                ItemsCollection.Remove(documentVersionListItemViewModel);
                // IsEmpty is recomputed only when an item was actually removed; a delete for an
                // unknown version changes nothing.
                IsEmpty = !ItemsCollection.Any();
            }
        }
                
        /// <summary>
        /// Merges one document version. An unknown identifier and version pair is created through
        /// the factory and appended. An existing item is updated in place, and its envelope id is
        /// left unchanged. For an existing item the flag drives two properties; for example, true
        /// shows the progress bar and sets IsEnabled to false.
        /// </summary>
        private void ModifyDocumentRecord(string envelopId, string documentIdentifier, string documentName, int version, string versionLabel, string versionExtension, long lastModifiedTicks, bool isSynchronizationInProgress)
        {
            var documentVersionListItemViewModel = ItemsCollection.FirstOrDefault(i => i.Identifier == documentIdentifier && i.VersionNumber == version);
            if (documentVersionListItemViewModel == null)
            {
                var cachedDocumentVersionListItemViewModel = viewModelFactory.CreateCachedDocumentVersionListItemViewModel(envelopId, 
                    documentIdentifier, documentName, version, versionLabel, versionExtension, lastModifiedTicks, isSynchronizationInProgress, eventStream, exceptionLogger);
                ItemsCollection.Add(cachedDocumentVersionListItemViewModel);
                IsEmpty = !ItemsCollection.Any();
            }
            else
            {
                documentVersionListItemViewModel.UpdateDocumentAndVersionData(documentName, documentIdentifier, versionLabel, versionExtension, lastModifiedTicks);
                documentVersionListItemViewModel.IsProgressBarVisible = isSynchronizationInProgress;
                documentVersionListItemViewModel.IsEnabled = !isSynchronizationInProgress;
            }
        }

        /// <summary>
        /// The synchronization result is applied even for a cancelled load, but items are merged
        /// only while the token is not cancelled. The token is checked before the loop and after
        /// each item, so a cancellation part-way through stops further additions. The finally block
        /// clears the loading flag for a cancelled load and for one where a parse throws.
        /// </summary>
        private void DocumentListLoaded(IEnumerable<LocalCachedDocumentInfo> cachedDocuments, PredictionLocalCachingSynchronizationResult lastSynchronizationResult, CancellationToken token)
        {
            try
            {
                LastSynchronizationResult = lastSynchronizationResult;
                if (!token.IsCancellationRequested)
                {
                    foreach (var item in cachedDocuments)
                    {
                        // Items from a load are merged with the synchronization flag false, so
                        // existing items are enabled and hide the progress bar.
                        ModifyDocumentRecord(item.EnvelopId, item.Identifier, item.DocumentName, item.Version, item.VersionLabel, item.VersionExtension, long.Parse(item.ModifiedDate), false);

                        if (token.IsCancellationRequested)
                            return;
                    }
                }
            }
            finally
            {
                IsDocumentCollectionLoading = false;
            }
        }
    }
}
