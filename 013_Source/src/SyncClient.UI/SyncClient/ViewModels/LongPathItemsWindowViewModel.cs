/*
 * View model for a dialog that lists synced items with long paths, where the user either excludes
 * items from syncing or passes renamed items on for synchronization. Initialize wraps incoming
 * items and adds them to Items. The per-item command saves that item as a NotSyncedItem and
 * removes it from the list, while the all-items command saves every non-renamed item and closes.
 * Renamed items are handed to the synchronization manager's ApplyRenamedLongPathItems. The dialog
 * closes when Items becomes empty or when the internet connection is reported absent, and IsBusy
 * tracks pull sync progress.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;

namespace ZentaNor.SyncClient.ViewModels
{
    public class LongPathItemsWindowViewModel : DialogReactiveObject
    {
        readonly INdSyncStorageProvider ndSyncStorageProvider;
        readonly IExceptionLogger exceptionLogger;
        readonly ISynchronizationManager synchronizationManager;
        readonly ViewModelFactory viewModelFactory;
        readonly IActionLogger actionLogger;
        ObservableAsPropertyHelper<bool> isBusy;

        public LongPathItemsWindowViewModel(IUnityContainer unityContainer,
                                            ISynchronizationManager synchronizationManager,
                                            INdSyncStorageProvider ndSyncStorageProvider,
                                            IExceptionLogger exceptionLogger,
                                            IActionLogger actionLogger)
        {
            actionLogger.Log(ActionTextHelper.UserActionInitLongPathWindowMessage);

            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationManager = synchronizationManager;
            this.actionLogger = actionLogger;

            // The factory shares the injected container and is used by Initialize to wrap each
            // LongPathItem.
            viewModelFactory = new ViewModelFactory(unityContainer);
            
            CloseDialogCommand = ReactiveCommand.Create()
               .OnExecuteCompleted(_ => CloseAction.NullCheck(close => close.Invoke()));

            DoNotSyncItemCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(DoNotSyncItem, exceptionLogger);
            DoNotSyncAllItemsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => DoNotSyncAllItems(), exceptionLogger);
            SynchronizeRenamedItemsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => SynchronizeRenamedItems(), exceptionLogger);

            // Items must exist before the IsEmptyChanged subscription below. Once the list turns
            // empty, for example after DoNotSyncItem removes the last row, the dialog closes.
            Items = new ReactiveList<LongPathItemViewModel>();

            // Close the window if all items are hidden
            Items.IsEmptyChanged
                 .Where(isEmpty => isEmpty)
                 .InvokeCommand(CloseDialogCommand);

            // Close the window if internet connection is lost
            synchronizationManager.InternetConnectionAbsentObservable
                                  .Where(isInternetConnectionAbsent => isInternetConnectionAbsent)
                                  .InvokeCommand(CloseDialogCommand);

            // IsBusy starts false and follows PullSyncInProgressObservable on the main thread
            // scheduler.
            isBusy = synchronizationManager.PullSyncInProgressObservable
                                           .ToProperty(this, vm => vm.IsBusy, false, RxApp.MainThreadScheduler);
        }

        public ReactiveList<LongPathItemViewModel> Items { get; set; }

        public bool IsBusy => isBusy.Value;

        /// <summary>
        /// Ignores synchronization for the current item, moves it to the list of deleted items
        /// </summary>
        public ReactiveCommand<object> DoNotSyncItemCommand { get; private set; }

        /// <summary>
        /// Ignores synchronization for all items, moves them to the list of deleted items
        /// </summary>
        public ReactiveCommand<object> DoNotSyncAllItemsCommand { get; private set; }

        /// <summary>
        /// Synchronizes renamed items
        /// </summary>
        public ReactiveCommand<object> SynchronizeRenamedItemsCommand { get; private set; }

        public Action CloseAction { get; set; }

        public void Initialize(IEnumerable<LongPathItem> longPathItems)
        {
            // Items whose ParentContainerRelativeLocalPath is blank are dropped, so a stored
            // NotSyncedItem.Path is never blank.
            var longPathItemViewModels = longPathItems.Select(viewModelFactory.CreateLongPathItemViewModel)
                                                      .Where(i => !string.IsNullOrWhiteSpace(i.ParentContainerRelativeLocalPath));

            using (Items.SuppressChangeNotifications())
            {
                // Except skips view models already in Items and duplicates within the batch, using
                // the view models' default equality. Suppression batches notifications for the
                // whole range instead of raising one per item.
                Items.AddRange(longPathItemViewModels.Except(Items));
            }
        }

        void DoNotSyncItem(object item)
        {
            actionLogger.Log(ActionTextHelper.UserActionDoNotSyncItemLongPathMessage);
            // An argument of any other type is only logged and changes nothing.
            if (item is LongPathItemViewModel longPathItemViewModel)
            {
                SaveLongPathItemsToStorage(longPathItemViewModel);
                // The row is removed even if saving failed, because SaveLongPathItemsToStorage
                // swallows exceptions.
                Items.Remove(longPathItemViewModel);
            }
        }

        void DoNotSyncAllItems()
        {
            actionLogger.Log(ActionTextHelper.UserActionDoNotSyncAllItemsLongPathMessage);
            // only non-renamed items
            var longPathItemViewModels = Items.Where(i => !i.IsRenamed).ToArray();
            // Renamed items are left out. The dialog then closes without removing rows, whether or
            // not the save succeeded.
            SaveLongPathItemsToStorage(longPathItemViewModels);
            CloseDialogCommand.Execute(null);
        }

        void SaveLongPathItemsToStorage(params LongPathItemViewModel[] longPathItems)
        {
            // An empty array, such as when every item is renamed, skips opening storage.
            if (!longPathItems.Any())
            {
                return;
            }

            try
            {
                // All records are built before storage is opened, then added together and
                // committed with a single SaveChanges.
                var notSyncedItems = longPathItems.Select(GetNotSyncedItem).ToList();

                using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    ndSyncStorage.NotSyncedItems.AddRange(notSyncedItems);
                    ndSyncStorage.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex, true);
            }
        }

        NotSyncedItem GetNotSyncedItem(LongPathItemViewModel longPathItemViewModel)
        {
            // Maps EnvelopeId to Id, FullName to Name and ParentContainerRelativeLocalPath to
            // Path.
            return new NotSyncedItem
            {
                UserId = longPathItemViewModel.UserId,
                Id = longPathItemViewModel.EnvelopeId,
                IsContainer = longPathItemViewModel.IsContainer,
                Name = longPathItemViewModel.FullName,
                Path = longPathItemViewModel.ParentContainerRelativeLocalPath
            };
        }

        void SynchronizeRenamedItems()
        {
            actionLogger.Log(ActionTextHelper.UserActionSynchronizeRenamedItemsLongPathMessage);

            // With no renamed items, only the log entry is written.
            if (!Items.Any(longPathItemViewModel => longPathItemViewModel.IsRenamed))
            {
                return;
            }

            var longPathItems = Items.Where(item => item.IsRenamed)
                                     .Select(item => item.LongPathItem)
                                     .ToList();

            // Only the wrapped LongPathItem models are passed on. The window stays open, and Items
            // is not changed here.
            synchronizationManager.ApplyRenamedLongPathItems(longPathItems);
        }
    }
}
