/*
 * View model for a dialog that lets the user give a synced file or folder a new, shorter name and
 * queue it as a rename push. Initialize must be called first. It splits the extension off the
 * local name, pre-fills the editable base name from the server name, and decides which max-length
 * and server-name messages are visible. Saving joins the edited base name with the kept extension,
 * finds the matching synchronized item in storage, enqueues a rename on the push synchronizer and
 * closes the dialog. The dialog also closes itself when the internet connection is reported
 * absent, and IsBusy mirrors whether a pull sync is running.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace ZentaNor.SyncClient.ViewModels
{
    public class LongNameRenameWindowViewModel : DialogReactiveObject
    {
        readonly INdSyncStorageProvider ndSyncStorageProvider;
        readonly IExceptionLogger exceptionLogger;
        readonly IPushSynchronizer pushSynchronizer;
        string extensionLongName;
        string longNameItem;
        ObservableAsPropertyHelper<bool> isBusy;

        public LongNameRenameWindowViewModel(ISynchronizationManager synchronizationManager,
                                             INdSyncStorageProvider ndSyncStorageProvider,
                                             IExceptionLogger exceptionLogger,
                                             IActionLogger actionLogger,
                                             IPushSynchronizer pushSynchronizer)
        {
            actionLogger.Log(ActionTextHelper.UserActionInitLongNameRenameWindowMessage);

            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.exceptionLogger = exceptionLogger;
            this.pushSynchronizer = pushSynchronizer;

            // CloseAction runs only when the view has set one. The rename command, the close
            // command and the connection-loss subscription below all end up here.
            CloseDialogCommand = ReactiveCommand.Create()
               .OnExecuteCompleted(_ => CloseAction.NullCheck(close => close.Invoke()));

            LongNameRenameCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(SaveLongNameItem, exceptionLogger);
            CloseCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => CloseWindowCommand(), exceptionLogger);

            // Close the window if internet connection is lost
            synchronizationManager.InternetConnectionAbsentObservable
                                  .Where(isInternetConnectionAbsent => isInternetConnectionAbsent)
                                  .InvokeCommand(CloseDialogCommand);

            // IsBusy starts false and then follows PullSyncInProgressObservable, with updates
            // delivered on the main thread scheduler so bindings receive them on the UI thread.
            isBusy = synchronizationManager.PullSyncInProgressObservable
                                           .ToProperty(this, vm => vm.IsBusy, false, RxApp.MainThreadScheduler);
        }

        public SyncItem LongNameItem { get; set; }

        /// <summary>
        /// Holds only the base name without an extension; the extension is kept in
        /// extensionLongName and appended again on save.
        /// </summary>
        public string NewLongName
        {
            get => longNameItem;
            set => this.RaiseAndSetIfChanged(ref longNameItem, value);
        }

        public string LongNameRenameMessage { get; set; }

        public bool IsBusy => isBusy.Value;

        public ReactiveCommand<object> LongNameRenameCommand { get; private set; }

        public ReactiveCommand<object> CloseCommand { get; private set; }

        public Action CloseAction { get; set; }

        public string LongNameMaxLengthMessage { get; set; }

        public string OriginalNameFromServer { get; set; }

        public bool OriginalNameFromServerLongerThanLocalName { get; set; }

        public bool MaxLengthMessageVisible { get; set; }

        public bool NameFromServerLongerThanLocalNameMessageVisible { get; set; }
        public string NameFromServerLongerThanLocalNameMessage { get; set; }
        public int? MaxLength { get; set; }

        public void Initialize(SyncItem longNameItem, bool originalNameFromServerLongerThanLocalName, string originalNameFromServer, int? maxLength)
        {
            // The extension comes from the local NdName, while the editable base name comes from
            // the server name, so a rename keeps the local extension. For an NdName of "a.docx"
            // the stored extension is ".docx", dot included.
            extensionLongName = System.IO.Path.GetExtension(longNameItem.NdName);
            LongNameItem = longNameItem;
            NewLongName = System.IO.Path.GetFileNameWithoutExtension(originalNameFromServer);
            LongNameRenameMessage = longNameItem.IsContainer ? Resources.LongNameFolderRenameMessage : Resources.LongNameDocumentRenameMessage;
            OriginalNameFromServerLongerThanLocalName = originalNameFromServerLongerThanLocalName;
            OriginalNameFromServer = originalNameFromServer;
            MaxLengthMessageVisible = false;
            NameFromServerLongerThanLocalNameMessageVisible = false;
            MaxLength = maxLength;

            // When maxLength is null, MaxLength stays null and no length message is shown.
            if (maxLength != null)
            {
                if (longNameItem.IsContainer)
                {
                    if (maxLength > 100)
                    {
                        MaxLength = 100;
                    }
                    maxLength = 100;
                }
                else
                {
                    if (maxLength > 200)
                    {
                        MaxLength = 200;
                    }
                    maxLength = 200;
                }

                // Folders are capped at 100 and documents at 200. For a folder with maxLength 150,
                // MaxLength becomes 100 and the local value 100, so the message shows 100. With
                // maxLength 80, MaxLength stays 80 and the smaller of 100 and 80 gives 80.
                var microSyncCapableMaxLength = maxLength < MaxLength ? maxLength : MaxLength;

                MaxLengthMessageVisible = true;
                LongNameMaxLengthMessage = string.Format(Resources.LongNameMaxLengthCabBeSavedMessage, microSyncCapableMaxLength);
            }

            if (originalNameFromServerLongerThanLocalName)
            {
                NameFromServerLongerThanLocalNameMessageVisible = true;
                NameFromServerLongerThanLocalNameMessage = Resources.LongNameItemOnServerLongerThanLocalMessage;
            }
        }

        /// <summary>The save long name item.</summary>
        /// <param name="item">The item.</param>
        void SaveLongNameItem(object item)
        {
            // Example: NewLongName "Plan" with extensionLongName ".txt" gives "Plan.txt". An empty
            // or whitespace extension leaves the name exactly as typed.
            string newFullName = NewLongName;
            if (!string.IsNullOrWhiteSpace(extensionLongName))
            {
                newFullName += extensionLongName;
            }

            SaveLongNameItemToStorage(LongNameItem, newFullName);

            // The window closes even when nothing was enqueued, because SaveLongNameItemToStorage
            // catches and logs its own exceptions.
            CloseWindowCommand();
        }

        void CloseWindowCommand()
        {
            // The null-conditional call makes closing a no-op if CloseDialogCommand is unset.
            CloseDialogCommand?.Execute(null);
        }
        void SaveLongNameItemToStorage(SyncItem longNameItem, string newFullName)
        {
            // A null LongNameItem means Initialize never ran; nothing is queued, but the caller
            // still closes the window.
            if (longNameItem == null)
            {
                return;
            }

            try
            {
                using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    // Items are fetched by envelope id and user id, materialized, and then
                    // narrowed in memory to the one under the same parent container. If several
                    // match, the first one wins.
                    var syncItem = ndSyncStorage.SyncItems
                                                .GetSynchronizedItemsByEnvelopeId(longNameItem.EnvelopeId, longNameItem.UserId)
                                                .ToList()
                                                .FirstOrDefault(k => k.ParentContainerEnvelopeId == longNameItem.ParentContainerEnvelopeId);
                    // Storage is only read here and nothing is saved. The rename is built from the
                    // stored item's RelativePath and UserId plus newFullName and goes through the
                    // push queue. If no item matches, nothing is enqueued.
                    if (syncItem != null)
                    {
                        // adding long name item to the queue
                        var syncPathInfo = new PushActionInfo(PushActionType.Rename, syncItem.RelativePath, syncItem.UserId, newFullName)
                        {
                            ItemEnvelopeId = syncItem.EnvelopeId,
                            ParentContainerEnvelopeId = syncItem.ParentContainerEnvelopeId
                        };

                        pushSynchronizer.Enqueue(syncPathInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so SaveLongNameItem goes on to close the
                // window.
                exceptionLogger.Log(ex, true);
            }
        }
    }
}
