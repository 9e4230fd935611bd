/*
 * Builds and maintains the home tab as a set of numbered columns, where each column lists section
 * headers, each followed by its document or container items. StartDocumentsListLoading cancels any
 * earlier load, fetches the current user's layout and then each section in the background, and
 * adds the finished columns to ColumnsViewModels. InvalidateSectionsColumns runs after each load
 * and on every later change of VisibleColumnsCount. It moves sections whose target column is
 * hidden into the first column, and moves them back once that column is shown again. Name-change
 * messages update matching items in place, and UpdateEchoExistenceInfo marks items that have a
 * local cached copy; reads and writes of the columns are guarded by ItemsLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
using CommonResources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// Home tab of the activity center, whose columns of sections are rebuilt on each load and
    /// rearranged when the number of visible columns changes.
    /// </summary>
    public class HomeDocumentsListViewModel : BaseNotificationAreaDocumentListViewModel
    {
        #region Fields

        /// <summary>
        /// Subscription to the layout fetch of the current load; disposed by
        /// CancelDocumentListLoading.
        /// </summary>
        private IDisposable documentsListLoadingSubscription;

        /// <summary>
        /// One source per load, replaced in StartDocumentsListLoading and set to null on cancel;
        /// its token tells the background build to stop adding columns.
        /// </summary>
        private CancellationTokenSource loadingCancellationSource;

        private readonly IZentaNorAdapter zentaNorAdapter;

        private readonly IUserAdapter userAdapter;

        private readonly IExceptionLogger exceptionLogger;

        private readonly ViewModelFactory viewModelFactory;

        private readonly ILocalCachedDocumentsAdapter localCachedDocumentsAdapter;

        private readonly IEventStream eventStream;

        private SynchronizedObservableCollection<HomeColumnViewModel> columnsViewModels;

        /// <summary>
        /// Highest column number holding at least one non-hidden section with items, or 0 if there
        /// is none; set after each completed load.
        /// </summary>
        private int maxColumnsNumber;

        /// <summary>
        /// Every change after construction triggers InvalidateSectionsColumns with the new value.
        /// </summary>
        private int visibleColumnsCount;

        private bool hideWatermark;

        private bool showLoadingError;

        #endregion

        public HomeDocumentsListViewModel(IZentaNorAdapter zentaNorAdapter, IUserAdapter userAdapter, IExceptionLogger exceptionLogger,
            IEventStream eventStream, ViewModelFactory viewModelFactory, ILocalCachedDocumentsAdapter localCachedDocumentsAdapter)
            : base(eventStream, exceptionLogger)
        {
            this.zentaNorAdapter = zentaNorAdapter;
            this.userAdapter = userAdapter;
            this.exceptionLogger = exceptionLogger;
            this.eventStream = eventStream;
            this.viewModelFactory = viewModelFactory;
            this.localCachedDocumentsAdapter = localCachedDocumentsAdapter;

            ActivityCenterTabName = CommonResources.HomeTabName;
            ShowRefreshButton = true;
            ActivityCenterTabType = ActivityCenterTab.Home;
            // Starts as loading, so the refresh command stays disabled until the first load
            // reports completion.
            IsDocumentCollectionLoading = true;
            // Collection changes are raised on the main thread scheduler, while columns are added
            // from the background load.
            ColumnsViewModels = new SynchronizedObservableCollection<HomeColumnViewModel>(RxApp.MainThreadScheduler);

            // The initial value is skipped, so only later changes rearrange sections; the load
            // itself applies the current count once it finishes.
            this.ObservableForProperty(vm => vm.VisibleColumnsCount, false, true)
                .Subscribe(change => InvalidateSectionsColumns(change.Value)).DisposeWith(this);

            // Refresh can run only while no load is in progress and the client is in online mode.
            RefreshCommand = ReactiveCommand.Create(
                this.WhenAnyValue(vm => vm.IsDocumentCollectionLoading, vm => vm.IsOnlineMode, (isLoading, isOnlineMode) => !isLoading && isOnlineMode))
                    .OnExecuteCompletedSafe(tab =>
                    {
                        RefreshDocumentsList();
                    }, exceptionLogger);

            // Container renames are applied on the UI thread to any matching container item in any
            // column.
            eventStream.Of<ContainerNameChangedMessage>().SubscribeUISafe(message =>
            {
                HandleContainerNameChangedMessage(message);
            }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// With visibleColumns at 0 or below, nothing changes. Example with columns 1–3 and
        /// visibleColumns 2: every section of column 3 moves to the first column in the collection.
        /// A section sitting in column 1 with TargetColumn 2 returns to column 2. A section in
        /// column 1 with TargetColumn 3 stays, since 3 is still hidden.
        /// </summary>
        private void InvalidateSectionsColumns(int visibleColumns)
        {
            ModifyItemsCollection(() =>
            {
                lock (ColumnsViewModels.ItemsLock)
                {
                    if (visibleColumns > 0)
                    {
                        // Sections to insert and sections to remove are gathered per column first,
                        // so no column's Sections is changed while it is being enumerated.
                        var columnsGroupedSections = new Dictionary<HomeColumnViewModel, List<HomeSectionItemViewModel>>();
                        var columnsGroupedHiddenSections = new Dictionary<HomeColumnViewModel, List<HomeSectionItemViewModel>>();
                        foreach (var column in this.ColumnsViewModels)
                        {
                            columnsGroupedSections.Add(column, new List<HomeSectionItemViewModel>());
                            columnsGroupedHiddenSections.Add(column, new List<HomeSectionItemViewModel>());
                        }

                        foreach (var column in this.ColumnsViewModels)
                        {
                            if (column.Number > visibleColumns)
                            {
                                columnsGroupedHiddenSections[column].AddRange(column.Sections);
                                columnsGroupedSections[ColumnsViewModels.First()].AddRange(column.Sections);
                            }
                            else
                            {
                                foreach (var section in column.Sections)
                                {
                                    // A section outside its own target column goes back there once
                                    // that target is visible; sections already in place are left
                                    // alone.
                                    if (section.TargetColumn != column.Number && section.TargetColumn <= visibleColumns)
                                    {
                                        columnsGroupedHiddenSections[column].Add(section);
                                        // First throws if no loaded column has the section's
                                        // target number.
                                        columnsGroupedSections[ColumnsViewModels.First(c => c.Number == section.TargetColumn)].Add(section);
                                    }
                                }
                            }
                        }

                        foreach (var c in columnsGroupedHiddenSections)
                        {
                            var column = c.Key;

                            column.Sections.RemoveRange(c.Value);

                            foreach (var section in c.Value)
                            {
                                column.ItemsCollection.Remove(section);
                                // Removing a section also removes its item rows, which follow the
                                // header in ItemsCollection.
                                column.ItemsCollection.RemoveRange(section.Items);
                            }
                        }

                        foreach (var c in columnsGroupedSections)
                        {
                            var column = c.Key;
                            // Sections are inserted in ascending TargetColumn order. Each one goes
                            // just before the section targeting the next column number, or at the
                            // end if there is none. Example: a first column holding targets 1 and
                            // 3 gets a moved target-2 section placed between them.
                            foreach (var section in c.Value.OrderBy(section => section.TargetColumn))
                            {
                                var nextColumnSection = column.Sections.FirstOrDefault(s => s.TargetColumn == section.TargetColumn + 1);
                                var nextColumnSectionIndex = nextColumnSection != null ? column.Sections.IndexOf(nextColumnSection) : column.Sections.Count;
                                column.Sections.Insert(nextColumnSectionIndex, section);

                                // The same position rule applies to the flat ItemsCollection. The
                                // header and then its items are inserted at consecutive indices,
                                // so each header stays directly above its items.
                                var nextColumnSectionItem = column.ItemsCollection.FirstOrDefault(s => (s as HomeSectionItemViewModel)?.TargetColumn == section.TargetColumn + 1);
                                var nextColumnItemIndex = nextColumnSectionItem != null ? column.ItemsCollection.IndexOf(nextColumnSectionItem) : column.ItemsCollection.Count;
                                column.ItemsCollection.Insert(nextColumnItemIndex++, section);
                                foreach (var sectionItem in section.Items)
                                {
                                    column.ItemsCollection.Insert(nextColumnItemIndex++, sectionItem);
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Matches container items by EnvelopeId with ordinal string comparison and updates their
        /// original name.
        /// </summary>
        private void HandleContainerNameChangedMessage(ContainerNameChangedMessage containerNameChangedMessage)
        {
            var containerListItems = ColumnsViewModels?.SelectMany(column => column.ItemsCollection.Where(item => item is HomeContainerListItemViewModel)).Cast<HomeContainerListItemViewModel>()
                .Where(i => string.Equals(i.EnvelopeId, containerNameChangedMessage.EnvelopeId));
            foreach (var containerViewModel in containerListItems)
            {
                containerViewModel.ContainerNameViewModel.UpdateOriginalName(containerNameChangedMessage.Name);
            }
        }

        #region Properties

        /// <summary>
        ///     Home page columns.
        /// </summary>
        public SynchronizedObservableCollection<HomeColumnViewModel> ColumnsViewModels
        {
            get => this.columnsViewModels;
            set => this.RaiseAndSetIfChanged(ref this.columnsViewModels, value);
        }

        /// <summary>
        ///     Max number of columns.
        /// </summary>
        public int MaxColumnsNumber
        {
            get => this.maxColumnsNumber;
            set => this.RaiseAndSetIfChanged(ref this.maxColumnsNumber, value);
        }

        /// <summary>
        ///     Visible number of columns.
        /// </summary>
        public int VisibleColumnsCount
        {
            get => this.visibleColumnsCount;
            set => this.RaiseAndSetIfChanged(ref this.visibleColumnsCount, value);
        }

        /// <summary>
        ///     Is watermark hidden.
        /// </summary>
        public bool HideWatermark
        {
            get => this.hideWatermark;
            set => this.RaiseAndSetIfChanged(ref this.hideWatermark, value);
        }

        /// <summary>
        ///     Was there any error when trying to load the home page.
        /// </summary>
        public bool ShowLoadingError
        {
            get => this.showLoadingError;
            set => this.RaiseAndSetIfChanged(ref this.showLoadingError, value);
        }

        #endregion

        #region Document list loading operations

        /// <summary>
        /// Stops the current load in three steps: the layout subscription is disposed, the token is
        /// cancelled so the background build discards its remaining columns, and all loaded columns
        /// are disposed and cleared. Errors during disposal or clearing are logged, not rethrown.
        /// </summary>
        public override void CancelDocumentListLoading()
        {
            this.documentsListLoadingSubscription?.Dispose();

            this.loadingCancellationSource?.Cancel();
            this.loadingCancellationSource?.Dispose();
            // Cleared so that a second cancel does not touch the already disposed source.
            this.loadingCancellationSource = null;

            lock (ColumnsViewModels.ItemsLock)
            {
                try
                {
                    foreach (var item in ColumnsViewModels)
                    {
                        item.Dispose();
                    }

                    ColumnsViewModels.Clear();
                }
                catch (Exception e)
                {
                    this.exceptionLogger.Log(e);
                }
            }
        }

        /// <summary>
        /// Hides the empty-list watermark during the reload; it is shown again only if the load
        /// ends with no columns.
        /// </summary>
        public override void RefreshDocumentsList()
        {
            HideWatermark = true;
            StartDocumentsListLoading();
        }

        /// <inheritdoc/>
        protected override void HandleDocumentInfoMessage(DocumentInfoNotificationMessage documentInfoNotificationMessage)
        {
            // Renames every document item across all columns whose EnvelopeId equals the message's
            // id.
            var documentNameViewModels = ColumnsViewModels?
                .SelectMany(column => column.ItemsCollection.Where(item => item is HomeDocumentListItemViewModel))
                .Cast<HomeDocumentListItemViewModel>()
                .Where(i => string.Equals(i.EnvelopeId, documentInfoNotificationMessage.EnvelopeId));
            foreach (var documentNameViewModel in documentNameViewModels)
            {
                documentNameViewModel.Name = documentInfoNotificationMessage.Name;
            }
        }

        /// <inheritdoc/>
        protected override List<DocumentNameViewModel> GetDocumentNameViewModels(string envelopeId)
        {
            // Collects the name view models of all document items with the given envelope id;
            // yields null when ColumnsViewModels is null.
            return ColumnsViewModels?
                   .SelectMany(i => i.ItemsCollection)
                   .Where(i => i is HomeDocumentListItemViewModel)
                   .Cast<HomeDocumentListItemViewModel>()
                   .Where(i => string.Equals(i.EnvelopeId, envelopeId))
                   .Select(i => i.DocumentNameViewModel)
                   .ToList();
        }
        #endregion

        public override string TabButtonTooltip => CommonResources.HomeTabName;

        public override void StartDocumentsListLoading()
        {
            // Cancelling first disposes the previous load's columns and stops its background work
            // before a new token is created.
            CancelDocumentListLoading();

            this.loadingCancellationSource = new CancellationTokenSource();
            // Captured locally so each closure checks its own load's token, even after a later
            // load replaces the field.
            var cancellationToken = this.loadingCancellationSource.Token;

            IsDocumentCollectionLoading = true;

            // Blocks the calling thread until the current user id is available.
            var userId = this.userAdapter.GetCurrentUserId().Result;

            // The layout is fetched on a background scheduler, and the columns are then built in a
            // second background step.
            this.documentsListLoadingSubscription = Observable.Start(() => GetHomePageLayout(userId))
                .Subscribe(homePageLayout =>
                {
                    // The build returns true when the layout or any section failed to load; the UI
                    // step below uses that result.
                    Observable.Start(() =>
                    {
                        if (homePageLayout == null)
                        {
                            // A null layout means the fetch failed and was logged, so it is
                            // reported as an error with no columns built.
                            return true;
                        }

                        var isErrorOccurred = false;

                        // Once cancellation is requested, no further columns are started.
                        foreach (var columnInfo in
                            homePageLayout.Columns.TakeWhile(_ => !cancellationToken.IsCancellationRequested))
                        {
                            var homeColumnViewModel = this.viewModelFactory.CreateHomeColumnItemViewModel();
                            homeColumnViewModel.Number = columnInfo.Number;

                            foreach (var section in columnInfo.Sections)
                            {
                                var pageSectionInfo = GetHomePageSectionInfo(userId, section.Name);
                                // A failed or unnamed section sets the error flag, but the
                                // remaining sections are still loaded.
                                isErrorOccurred = isErrorOccurred || pageSectionInfo == null;

                                if (pageSectionInfo != null)
                                {
                                    var sectionViewModel = this.viewModelFactory
                                        .CreateHomeSectionItemViewModel()
                                        .DisposeWith(homeColumnViewModel);
                                    sectionViewModel.Header = section.Name;
                                    sectionViewModel.TargetColumn = section.Column;
                                    sectionViewModel.Items = new List<EnvelopeListItemViewModel>(pageSectionInfo.Items.Select(document =>
                                    {
                                        // Items without an extension are checked against the
                                        // cabinets in the user's membership, fetched again for
                                        // each such item. An item whose Id matches a cabinet Guid
                                        // gets the cabinet extension and item type.
                                        if (string.IsNullOrEmpty(document.Extension))
                                        {
                                            var membership = zentaNorAdapter.GetMembership().Result;

                                            var cabinet = membership?.Repositories.SelectMany(repository => repository.Cabinets).FirstOrDefault(cabinetInfo => cabinetInfo.Guid.Equals(document.Id));
                                            if (cabinet != null)
                                            {
                                                document.Extension = "ndcab";
                                                document.ItemType = StorageItemType.Cabinet;
                                            }
                                        }

                                        return this.viewModelFactory.CreateHomeListItemViewModel(document, sectionViewModel, eventStream, exceptionLogger)
                                                                                            .DisposeWith(sectionViewModel);
                                    }));
                                    // Expanding or collapsing a section shows or hides its items.
                                    sectionViewModel.ObservableForProperty(vm => vm.IsExpanded, false, true)
                                                          .SubscribeSafe(change =>
                                                          {
                                                              OnSectionExpandedStateChanged(change.Sender, change.Value);
                                                          }, exceptionLogger).DisposeWith(sectionViewModel);

                                    // Each section is kept in Sections and as a header plus items
                                    // in ItemsCollection; InvalidateSectionsColumns relies on both
                                    // staying in step.
                                    homeColumnViewModel.Sections.Add(sectionViewModel);
                                    homeColumnViewModel.ItemsCollection.Add(sectionViewModel);
                                    homeColumnViewModel.ItemsCollection.AddRange(sectionViewModel.Items);
                                }
                            }

                            // A column finished after cancellation is disposed along with its
                            // sections and items instead of being shown.
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                ColumnsViewModels.Add(homeColumnViewModel);
                            }
                            else
                            {
                                homeColumnViewModel.Dispose();
                            }
                        }

                        if (!cancellationToken.IsCancellationRequested)
                        {
                            // Example: if columns 1 and 2 have a visible non-empty section and
                            // column 3 has only hidden ones, MaxColumnsNumber becomes 2; with none
                            // at all it becomes 0.
                            var maxColumn =
                                homePageLayout
                                .Columns.Where(column => column.Sections.Any(section => !section.Hidden && section.ItemsTotalCount != 0)).Select(column => column.Number);
                            MaxColumnsNumber = maxColumn.Any() ? maxColumn.Max() : 0;
                            // Applies the current visible count to the new columns, because the
                            // property subscription fires only when the count changes.
                            InvalidateSectionsColumns(VisibleColumnsCount);
                        }

                        return isErrorOccurred;
                    }).SubscribeUISafe(hasError =>
                    {
                        // A load that was cancelled or replaced leaves the loading, error and
                        // empty state untouched.
                        if (!cancellationToken.IsCancellationRequested)
                        {
                            ShowLoadingError = hasError;
                            IsDocumentCollectionLoading = false;
                            // With no columns the tab counts as empty and the watermark is shown
                            // again.
                            IsEmpty = ColumnsViewModels is null || !ColumnsViewModels.Any();
                            if (IsEmpty)
                            {
                                HideWatermark = false;
                            }
                        }
                    }, exceptionLogger);
                });
        }

        /// <summary>
        /// Sets the visibility of each item in the section from the section's current IsExpanded.
        /// </summary>
        private void OnSectionExpandedStateChanged(HomeSectionItemViewModel section, bool newValue)
        {
            foreach (var item in section.Items)
            {
                item.IsVisible = section.IsExpanded;
            }
        }

        /// <summary>
        /// Blocks on the adapter call; any failure is logged and turned into null, which the load
        /// treats as an error.
        /// </summary>
        private HomePageLayout GetHomePageLayout(string userId)
        {
            try
            {
                return zentaNorAdapter.GetHomePageLayout(userId).Result;
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
                return null;
            }
        }

        /// <summary>
        /// A blank section name returns null without a request. Otherwise the section is requested
        /// with the id, extension, type and parent cabinet attributes that the item view models
        /// use.
        /// </summary>
        private HomePageSectionInfo GetHomePageSectionInfo(string userId, string sectionName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(sectionName))
                {
                    return null;
                }

                return zentaNorAdapter.GetHomePageSectionInfo(
                                                  userId,
                                                  sectionName,
                                                  optionalAttributes: new List<OptionalAttributes>
                                                  {
                                                      OptionalAttributes.Id,
                                                      OptionalAttributes.Extension,
                                                      OptionalAttributes.ParentCabinetUserReadOnly,
                                                      OptionalAttributes.ParentCabinet,
                                                      OptionalAttributes.Type
                                                  }).
                                          ToResult();
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
                return null;
            }
        }

        /// <summary>
        /// Looks up local cached versions for all section items in one call. An item exists in the
        /// echo folder when its entry is non-null, and items without a local copy are set to open
        /// in online mode.
        /// </summary>
        public override void UpdateEchoExistenceInfo()
        {
            lock (ColumnsViewModels.ItemsLock)
            {
                var items = this.ColumnsViewModels.SelectMany(column => column.Sections.SelectMany(section => section.Items));
                var itemIds = items.Select(item => item.EnvelopeId);
                var localDocumentVersions = this.localCachedDocumentsAdapter.GetOfficialDocumentVersionsInfo(itemIds);
                foreach (var item in items)
                {
                    item.ExistsInEchoFolder = localDocumentVersions[item.EnvelopeId] != null;
                    item.UseOnlineModeForOpening = !item.ExistsInEchoFolder;
                }
            }
        }
    }
}
