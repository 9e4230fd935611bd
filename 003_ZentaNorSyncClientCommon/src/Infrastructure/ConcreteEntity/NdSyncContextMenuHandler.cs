/*
 * Carries out the actions a user picks from the sync client's context menu on local sync items:
 * log in, copy a web link, sync now, check in or out, open on the web, create a new version,
 * delete, and rename a long name. ExecuteContextMenuItemAction runs the chosen handler on a
 * task-pool task. Each handler does one of three things: it pushes a message onto the global event
 * stream, calls the REST client through CallRestSafely, or starts a pull synchronization and
 * finishes its work in the Subscribe callback. The check-out, check-in and new-version flows share
 * a local CheckedOutDocuments record keyed by user id and envelope id, and its presence means the
 * document was checked out through this client. Storage is opened from the provider inside a using
 * block for each piece of work, so no storage context is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    /// <summary>
    /// Holds only its injected dependencies and has no mutable state of its own, so concurrent
    /// action tasks share nothing but those services and the storage they open.
    /// </summary>
    public class NdSyncContextMenuHandler : INdSyncContextMenuHandler
    {
        /// <summary>
        /// Receives UI requests such as the login and long-name rename windows, so this class never
        /// opens those windows itself.
        /// </summary>
        private readonly IEventStream globalEvents;
        private readonly INotificationProvider notificationProvider;
        private readonly INdSyncClient ndSyncClient;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly IDialogFactory dialogFactory;
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IActionLogger actionLogger;
        private readonly IExceptionLogger exceptionLogger;
        private readonly INdLinkProvider ndLinkProvider;
        private readonly IPullSynchronizer pullSynchronizer;
        private readonly IPushSynchronizer pushSynchronizer;
        private readonly ISynchronizationNotificationManager synchronizationNotificationManager;

        /// <summary>
        /// Stores each dependency as given, with no null checks. A null argument only surfaces as a
        /// NullReferenceException when an action that uses it runs.
        /// </summary>
        public NdSyncContextMenuHandler(IEventStream globalEvents, INotificationProvider notificationProvider, INdSyncClient ndSyncClient,
            INdSyncProcessesHelper processesHelper, INdSyncStorageProvider ndSyncStorageProvider, IDialogFactory dialogFactory,
            IPathHelper pathHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, IEnvironmentHelper environmentHelper,
            IActionLogger actionLogger, IExceptionLogger exceptionLogger, INdLinkProvider ndLinkProvider,
            IPullSynchronizer pullSynchronizer, IPushSynchronizer pushSynchronizer, ISynchronizationNotificationManager synchronizationNotificationManager)
        {
            this.globalEvents = globalEvents;
            this.notificationProvider = notificationProvider;
            this.ndSyncClient = ndSyncClient;
            this.processesHelper = processesHelper;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.dialogFactory = dialogFactory;
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.environmentHelper = environmentHelper;
            this.actionLogger = actionLogger;
            this.exceptionLogger = exceptionLogger;
            this.ndLinkProvider = ndLinkProvider;
            this.pullSynchronizer = pullSynchronizer;
            this.pushSynchronizer = pushSynchronizer;
            this.synchronizationNotificationManager = synchronizationNotificationManager;
        }

        /// <summary>
        /// A disabled item gets an already completed task and runs no handler. An enabled item's
        /// handler runs inside StartNew, so anything it throws, including the
        /// ArgumentOutOfRangeException for an unknown action type, faults the returned task instead
        /// of reaching the caller directly.
        /// </summary>
        public Task ExecuteContextMenuItemAction(NdSyncContextMenuItem ndSyncContextMenuItem)
        {
            if (!ndSyncContextMenuItem.IsEnabled)
                return Task.FromResult(false);

            // The handler runs on a thread-pool thread, which is MTA. Work that needs an STA
            // thread, such as writing to the clipboard, is therefore moved to RunAsStaThread.
            return Task.Factory.StartNew(() =>
            {
                switch (ndSyncContextMenuItem.ActionType)
                {
                    case NdSyncContextMenuActionType.Login:
                        ShowLoginWindow();
                        break;
                    case NdSyncContextMenuActionType.GetItemLink:
                        GetLink(ndSyncContextMenuItem.RelatedSyncItems);
                        break;
                    case NdSyncContextMenuActionType.SyncItemNow:
                        // Single-item actions use only the first related item, and an empty list
                        // passes null. SyncItemNow, CheckInOutDoc, ShowContainerOnWeb and
                        // ShowDocumentUsingInlineViewerOnWeb return early on null.
                        SyncItemNow(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault());
                        break;
                    case NdSyncContextMenuActionType.CheckOutDocument:
                        // The flag is the document's current state: false means it is not checked
                        // out, so it gets checked out; true at the check-in case means it gets
                        // checked in.
                        CheckInOutDoc(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault(), false);
                        break;
                    case NdSyncContextMenuActionType.CheckInDocument:
                        CheckInOutDoc(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault(), true);
                        break;
                    case NdSyncContextMenuActionType.ShowContainerOnWeb:
                        ShowContainerOnWeb(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault());
                        break;
                    case NdSyncContextMenuActionType.ShowDocumentUsingInlineViewerOnWeb:
                        ShowDocumentUsingInlineViewerOnWeb(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault());
                        break;
                    case NdSyncContextMenuActionType.CreateNewVersion:
                        CreateNewVersion(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault());
                        break;
                    case NdSyncContextMenuActionType.Delete:
                        // Delete is the one action that works on every related item. ToList fixes
                        // the set, so the confirmation dialog and the delete loop see the same
                        // items.
                        DeleteItems(ndSyncContextMenuItem.RelatedSyncItems.ToList());
                        break;
                    case NdSyncContextMenuActionType.LongNameRename:
                        ShowLongNameRenameWindow(ndSyncContextMenuItem.RelatedSyncItems.FirstOrDefault());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });
        }

        private void ShowLoginWindow()
        {
            // Whoever subscribes to ShowLoginMessage on the global stream does the actual login UI
            // work.
            globalEvents.Push(new ShowLoginMessage());
        }
        
        private void ShowLongNameRenameWindow(SyncItem syncItem)
        {
            // Passes the client and path helper along with the item, so the receiver of the
            // message has what it needs to perform the rename.
            globalEvents.Push(new ShowLongNameRenameWindow(ndSyncClient,pathHelper, syncItem));
        }

        /// <summary>
        /// Items with a blank Identifier are dropped before anything else. For example, three
        /// selected items with one blank identifier leave two, which gives a multi-item link and
        /// the generic BalloonTitle. A single remaining item uses its LocalName as the title.
        /// </summary>
        private void GetLink(IEnumerable<SyncItem> syncItems)
        {
            List<SyncItem> syncItemsWithIds = syncItems.Where(syncItem => !string.IsNullOrWhiteSpace(syncItem.Identifier)).ToList();

            if (!syncItemsWithIds.Any()) return;

            try
            {
                bool isMultiple = syncItemsWithIds.Count > 1;
                // Only a selection made up entirely of containers gets the container wording. A
                // mixed selection falls through to the document messages.
                bool itemIsContainerType = syncItemsWithIds.All(syncItem => syncItem.IsContainer);

                string title = isMultiple
                    ? Resources.BalloonTitle
                    : syncItemsWithIds.First().LocalName;
                string link = BuildUrlLink(syncItemsWithIds);
                // The copy runs on a separate STA thread that is not joined, so the balloon can
                // appear before the clipboard write finishes. A failed copy is only logged and
                // does not change the balloon shown.
                RunAsStaThread(() => Clipboard.SetText(link), exceptionLogger);
                // The length check comes after the copy, so an over-long link is still placed on
                // the clipboard. In that case the warning replaces the info balloon.
                if (link.Length >= ConstantValues.MaxUrlLength)
                {
                    notificationProvider.ShowWarningBalloonMessage(title, Resources.TooLongLinkMessage);
                   return;
                }
                string message = itemIsContainerType
                    ? isMultiple
                        ? Resources.GetLinkBalloonTextForContainers
                        : Resources.GetLinkBalloonTextForContainer
                    : isMultiple
                        ? Resources.GetLinkBalloonTextForDocuments
                        : Resources.GetLinkBalloonTextForDocument;
                notificationProvider.ShowInfoBalloonMessage(title, message);
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
            }
        }

        /// <summary>
        /// Exactly one item produces a single item link; otherwise every identifier goes into one
        /// combined link. Callers pass a list, so enumerating the items more than once here is
        /// cheap.
        /// </summary>
        private string BuildUrlLink(IEnumerable<SyncItem> syncItems)
        {
            if (syncItems.Count() == 1)
            {
                return ndLinkProvider.GetItemLink(syncItems.First().Identifier);
            }

            var itemIds = syncItems.Select(syncItem => syncItem.Identifier);
            return ndLinkProvider.GetLinkForMultipleItems(itemIds);
        }

        /// <summary>
        /// Creates a dedicated thread set to STA before it starts, because the WPF clipboard
        /// requires an STA thread. Exceptions are caught inside the thread, since an unhandled
        /// exception on a raw thread would end the process. The logger parameter shadows the field
        /// of the same name.
        /// </summary>
        private void RunAsStaThread(Action actionToDo, IExceptionLogger exceptionLogger)
        {
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    actionToDo.Invoke();
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception);
                }
            });

            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Containers get a partial pull rooted at the container, and documents get a
        /// single-document pull. Each kind reports its result differently.
        /// </summary>
        private void SyncItemNow(SyncItem syncItemToSync)
        {
            if (syncItemToSync == null)
                return;

            if (syncItemToSync.IsContainer)
            {
                SynchronizeContainerNow(syncItemToSync);
            }
            else
            {
                SynchronizeDocumentNow(syncItemToSync);
            }
        }

        private void SynchronizeDocumentNow(SyncItem documentSyncItem)
        {
            // The cause is logged before the pull starts, so the action log ties the pull to the
            // context menu.
            actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, documentSyncItem, "Synchronize document now from context menu");

            // Only an onNext handler is given: each emitted result is processed, and errors from
            // the observable are not handled here.
            pullSynchronizer.SynchronizeDocument(documentSyncItem)
                .Subscribe(documentSyncResult => ProcessDocumentSyncResult(documentSyncResult, documentSyncItem));
        }

        /// <summary>
        /// A result with no successful actions, no failed actions and no long-path items is ignored
        /// silently. Long-path items take priority and end processing, even when there were also
        /// failures. A fully successful sync is only logged and shows no balloon.
        /// </summary>
        private void ProcessDocumentSyncResult(PullSyncResult documentSyncResult, SyncItem documentSyncItem)
        {
            bool hasAnyActions = documentSyncResult.SuccessfulPullActions.Any()
                || documentSyncResult.FailedPullActions.Any()
                || documentSyncResult.LongPathItems.Any();

            if (!hasAnyActions)
                return;

            if (documentSyncResult.LongPathItems.Any())
            {
                ShowLongPathItemsNotification(documentSyncResult);
                return;
            }

            // Re-reads the item by Key after the pull, so the messages use the stored state, such
            // as a changed LocalName. If the item is gone, only a log entry is written.
            SyncItem updatedDocumentSyncItem = GetSyncItemFromStorage(documentSyncItem);
            if (updatedDocumentSyncItem == null)
            {
                actionLogger.Log(ActionTextHelper.DocumentSyncItemWasNotFoundInDb);
                return;
            }

            // Failure is reported if either the result's overall flag is false or any pull action
            // failed, so either signal alone is enough.
            if (!documentSyncResult.AreAllChangesPulledSuccessfully || documentSyncResult.FailedPullActions.Any())
            {
                notificationProvider.ShowErrorBalloonMessageForItem(updatedDocumentSyncItem.LocalName, Resources.SyncDocumentNowFailedMessageFormat);
                actionLogger.Log(ActionTextHelper.DocumentSynchronizationFailedMessage, updatedDocumentSyncItem);
            }
            else
            {
                actionLogger.Log(ActionTextHelper.DocumentSynchronizedMessage, updatedDocumentSyncItem);
            }
        }

        /// <summary>
        /// Wraps each long-path entry from the result in a LongPathItem before passing the whole
        /// list to the notification manager.
        /// </summary>
        private void ShowLongPathItemsNotification(PullSyncResult pullSyncResult)
        {
            List<LongPathItem> longPathItems = pullSyncResult.LongPathItems
                .Select(result => new LongPathItem(result))
                .ToList();
            synchronizationNotificationManager.ShowLongPathItemsNotification(longPathItems);
        }

        /// <summary>
        /// Opens a fresh storage, returns the first item with the same Key or null, and disposes
        /// the storage before the caller uses the item.
        /// </summary>
        private SyncItem GetSyncItemFromStorage(SyncItem syncItem)
        {
            using (var db = ndSyncStorageProvider.GetNdSyncStorage())
            {
                return db.SyncItems.FirstOrDefault(i => i.Key == syncItem.Key);
            }
        }

        /// <summary>
        /// Every summary the partial pull emits goes straight to the notification manager. Nothing
        /// else is done with the result here.
        /// </summary>
        private void SynchronizeContainerNow(SyncItem containerSyncItem)
        {
            actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, containerSyncItem, "Synchronize container now from context menu");
            pullSynchronizer.RunPartialPullSynchronization(containerSyncItem)
                .Subscribe(synchronizationNotificationManager.ShowSyncSummaryNotification);
        }

        /// <summary>
        /// The try covers only the work done before CheckInDocument or CheckOutDocument returns.
        /// Failures in REST calls go through CallRestSafely and arrive as operation results rather
        /// than exceptions.
        /// </summary>
        private void CheckInOutDoc(SyncItem documentSyncItem, bool isDocumentCheckedOut)
        {
            if (documentSyncItem == null)
                return;

            try
            {
                if (isDocumentCheckedOut)
                {
                    CheckInDocument(documentSyncItem);
                }
                else
                {
                    CheckOutDocument(documentSyncItem);
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
            }
        }

        /// <summary>
        /// CallRestSafely reports the outcome through IsSuccessful, Status and StatusMessage. A
        /// successful check-in removes the local check-out record, so IsDocumentCheckedOutViaNdSync
        /// is false afterwards.
        /// </summary>
        private void CheckInDocument(SyncItem documentSyncItem)
        {
            var operationResult = ndSyncClient.CallRestSafely(client => client.Checkin(documentSyncItem.EnvelopeId));
            var documentName = documentSyncItem.LocalName;
            if (operationResult.IsSuccessful)
            {
                notificationProvider.ShowInfoBalloonMessageForItem(documentName, Resources.CheckedInMessage);
                DeleteCheckedOutDocumentInfo(documentSyncItem);
                actionLogger.Log(ActionTextHelper.DocumentCheckedInMessage, documentSyncItem);
            }
            else
            {
                // The local record is also dropped when check-in fails with CheckOutFailed. Any
                // other failure status keeps it.
                if (operationResult.Status == OperationStatus.CheckOutFailed)
                {
                    DeleteCheckedOutDocumentInfo(documentSyncItem);
                }
                // The server's message is shown only when it does not look like raw markup or
                // JSON; otherwise the generic check-in failure text is used.
                notificationProvider.ShowErrorBalloonMessageForItem(documentName,
                    IsOperationStatusMessageUserFriendly(operationResult.StatusMessage) ? operationResult.StatusMessage : Resources.CheckInFailedMessage);
                actionLogger.Log(ActionTextHelper.DocumentCheckInFailedMessage, documentSyncItem);
            }
        }

        /// <summary>
        /// Opens its own storage and saves at once. The overload below only stages the removal, so
        /// callers sharing a storage can save it together with other changes.
        /// </summary>
        private void DeleteCheckedOutDocumentInfo(SyncItem documentSyncItem)
        {
            using (var db = ndSyncStorageProvider.GetNdSyncStorage())
            {
                DeleteCheckedOutDocumentInfo(documentSyncItem, db);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// A missing record is not an error: the method just returns and stages nothing.
        /// </summary>
        private void DeleteCheckedOutDocumentInfo(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            CheckedOutDocument checkedOutDocument = GetCheckedOutDocumentInfo(documentSyncItem, ndSyncStorage);
            if (checkedOutDocument == null)
                return;

            ndSyncStorage.CheckedOutDocuments.Remove(checkedOutDocument);
        }

        /// <summary>
        /// Matches the user id and the envelope id, which is stored in the record's Id, and returns
        /// the first match or null.
        /// </summary>
        private CheckedOutDocument GetCheckedOutDocumentInfo(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            return ndSyncStorage.CheckedOutDocuments
                .FirstOrDefault(checkedOutDocument => checkedOutDocument.UserId == documentSyncItem.UserId
                    && checkedOutDocument.Id == documentSyncItem.EnvelopeId);
        }

        /// <summary>
        /// The document is pulled first so the local copy is current, and the check-out itself
        /// happens only in the result callback.
        /// </summary>
        private void CheckOutDocument(SyncItem documentSyncItem)
        {
            actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, documentSyncItem, "Check out document from context menu");

            pullSynchronizer.SynchronizeDocument(documentSyncItem)
                .Subscribe(checkOutSyncResult => ProcessCheckOutSyncResult(checkOutSyncResult, documentSyncItem));
        }

        /// <summary>
        /// Unlike ProcessDocumentSyncResult, an empty result is not skipped: with the overall flag
        /// true and no failures it goes on to check out. Long-path items count as failure, so that
        /// case shows both the long-path notification and the error balloon.
        /// </summary>
        private void ProcessCheckOutSyncResult(PullSyncResult checkOutSyncResult, SyncItem documentSyncItem)
        {
            bool isDocumentUpdatedSuccessfully = checkOutSyncResult.AreAllChangesPulledSuccessfully
                && !checkOutSyncResult.FailedPullActions.Any()
                && !checkOutSyncResult.LongPathItems.Any();

            if (checkOutSyncResult.LongPathItems.Any())
            {
                ShowLongPathItemsNotification(checkOutSyncResult);
            }

            if (!isDocumentUpdatedSuccessfully)
            {
                notificationProvider.ShowErrorBalloonMessageForItem(documentSyncItem.LocalName, Resources.CheckoutUpdateFailedMessageFormat);
                return;
            }

            // Re-reads the item after the pull and checks out the stored version; a missing item
            // only logs.
            SyncItem updatedSyncItem = GetSyncItemFromStorage(documentSyncItem);
            if (updatedSyncItem == null)
            {
                actionLogger.Log(ActionTextHelper.DocumentSyncItemWasNotFoundInDb);
                return;
            }

            CheckOutSynchronizedDocument(updatedSyncItem);
        }

        private void CheckOutSynchronizedDocument(SyncItem documentSyncItem)
        {
            var operationResult = ndSyncClient.CallRestSafely(client => client.Checkout(documentSyncItem.EnvelopeId, true));
            var documentName = documentSyncItem.LocalName;

            // The record is saved before the balloon, so the check-in and new-version flows will
            // see this client's check-out.
            if (operationResult.IsSuccessful)
            {
                SaveCheckedOutDocumentInfo(documentSyncItem);
                notificationProvider.ShowInfoBalloonMessageForItem(documentName, Resources.CheckedOutMessage);
                actionLogger.Log(ActionTextHelper.DocumentCheckedOutMessage, documentSyncItem);
            }
            else
            {
                // A locked operation gets a warning with a fixed text and never shows the server's
                // message. Other failures use the same friendly-message rule as check-in.
                if (operationResult.Status == OperationStatus.OperationLocked)
                {
                    notificationProvider.ShowWarningBalloonMessageForItem(documentName, Resources.CheckOutLockedFailMessage);
                    actionLogger.Log(ActionTextHelper.DocumentCheckOutFailedMessage, documentSyncItem);
                    return;
                }
                notificationProvider.ShowErrorBalloonMessageForItem(documentName,
                    IsOperationStatusMessageUserFriendly(operationResult.StatusMessage) ? operationResult.StatusMessage : Resources.CheckOutFailedMessage);
                actionLogger.Log(ActionTextHelper.DocumentCheckOutFailedMessage, documentSyncItem);
            }
        }

        /// <summary>
        /// Opens its own storage, stages the new record and saves once.
        /// </summary>
        private void SaveCheckedOutDocumentInfo(SyncItem documentSyncItem)
        {
            using (var db = ndSyncStorageProvider.GetNdSyncStorage())
            {
                SaveCheckedOutDocumentInfo(documentSyncItem, db);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Adds a record with no check for an existing one. CreateNewVersionForSynchronizedDocument
        /// calls IsDocumentCheckedOutViaNdSync before calling this.
        /// </summary>
        private void SaveCheckedOutDocumentInfo(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            ndSyncStorage.CheckedOutDocuments.Add(new CheckedOutDocument
            {
                UserId = documentSyncItem.UserId,
                Id = documentSyncItem.EnvelopeId
            });
        }

        /// <summary>
        /// A message starting with '&lt;' or '{' is treated as a raw body. For example,
        /// "{\"error\":1}" gives false and the resource text is shown instead. StartsWith throws
        /// NullReferenceException on a null message.
        /// </summary>
        private bool IsOperationStatusMessageUserFriendly(string operationResultStatusMessage)
        {
            return !operationResultStatusMessage.StartsWith("<") && !operationResultStatusMessage.StartsWith("{");
        }

        /// <summary>
        /// A document is mapped to its parent container, and the container's item link is opened
        /// through StartProcess. If there is no parent container, nothing opens and no message
        /// appears.
        /// </summary>
        private void ShowContainerOnWeb(SyncItem syncItem)
        {
            if (syncItem == null)
                return;

            try
            {
                var containerSyncItemToOpen = syncItem;

                if (!syncItem.IsContainer)
                {
                    // The storage is used only to look up the parent, and it is disposed before
                    // the link is built and opened.
                    using (var db = ndSyncStorageProvider.GetNdSyncStorage())
                    {
                        var parentContainerSyncItem = db.SyncItems.GetParentContainerSyncItem(syncItem);
                        if (parentContainerSyncItem == null)
                            return;

                        containerSyncItemToOpen = parentContainerSyncItem;
                    }
                }

                string itemLink = ndLinkProvider.GetItemLink(containerSyncItemToOpen.Identifier);
                processesHelper.StartProcess(itemLink);
            }
            catch (Exception exception)
            {
                // Any failure while looking up the parent, building the link or starting the
                // process shows this error using the originally selected item's name.
                notificationProvider.ShowErrorBalloonMessageForItem(syncItem.LocalName, Resources.ShowDocOnWebFailedMessage);
                exceptionLogger.Log(exception);
            }
        }

        /// <summary>
        /// The null-conditional check covers both a null item and a blank identifier, so neither
        /// reaches the link provider.
        /// </summary>
        private void ShowDocumentUsingInlineViewerOnWeb(SyncItem documentSyncItem)
        {
            if (string.IsNullOrWhiteSpace(documentSyncItem?.Identifier))
                return;

            try
            {
                string itemPreviewLink = ndLinkProvider.GetItemPreviewLink(documentSyncItem.Identifier);
                processesHelper.StartProcess(itemPreviewLink);
            }
            catch (Exception exception)
            {
                notificationProvider.ShowErrorBalloonMessageForItem(documentSyncItem.LocalName, Resources.ViewDocumentOnlineFailedMessage);
                exceptionLogger.Log(exception);
            }
        }

        /// <summary>
        /// Checks for a local check-out record, asks for confirmation, resolves the non-shortcut
        /// item, fetches the server's document info and drops a stale record. Then it pulls the
        /// document, and the new version is created in the pull's callback. The document info
        /// fetched here is passed into that callback.
        /// </summary>
        private void CreateNewVersion(SyncItem documentSyncItem)
        {
            try
            {
                NdDocumentInformation ndDocumentInfo;
                using (var db = ndSyncStorageProvider.GetNdSyncStorage())
                {
                    bool isDocumentCheckedOutViaNdSync = IsDocumentCheckedOutViaNdSync(documentSyncItem, db);

                    // Without a local record, the confirmation text is the variant that mentions
                    // checking the document out as well.
                    string confirmationMessage = isDocumentCheckedOutViaNdSync
                        ? Resources.CreateNewVersionConfirmationMessage
                        : Resources.CreateNewVersionAndCheckOutDocumentConfirmationMessage;
                    var dialogResult = dialogFactory.ShowMessageBox(confirmationMessage,
                        string.Format(Resources.NdSyncFormattedCaption, documentSyncItem.LocalName),
                        MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                    if (dialogResult != MessageBoxResult.OK)
                        return;

                    // From here on, the resolved non-shortcut item replaces the selected one for
                    // the REST calls, the pull and the later lookups.
                    documentSyncItem = db.SyncItems.GetNonShortcutSyncItem(documentSyncItem);
                    if (documentSyncItem == null)
                    {
                        actionLogger.Log(ActionTextHelper.DocumentNonShortcutSyncItemIsNotFoundMessage);
                        return;
                    }

                    var getDocumentInfoOperationResult = ndSyncClient.CallRestSafely(client => client.GetDocumentInfo(documentSyncItem.EnvelopeId, false));
                    if (!getDocumentInfoOperationResult.HasResult)
                    {
                        notificationProvider.ShowErrorBalloonMessageForItem(documentSyncItem.LocalName,
                            Resources.UnableToCreateNewVersionMessage);
                        return;
                    }

                    ndDocumentInfo = getDocumentInfoOperationResult.Result;

                    // Drops the local record when the server shows the document as not checked out
                    // to this user. For example, if the server reports no check-out (CheckedOut
                    // null), IsDocumentCheckedOutToUser compares null with the user id, gives
                    // false, and the record is removed.
                    if (isDocumentCheckedOutViaNdSync && !IsDocumentCheckedOutToUser(ndDocumentInfo.CheckedOut, documentSyncItem.UserId))
                    {
                        DeleteCheckedOutDocumentInfo(documentSyncItem, db);
                    }

                    // Saves whatever was staged, which may be nothing, before the storage is
                    // disposed and the pull starts.
                    db.SaveChanges();
                }

                actionLogger.Log(ActionTextHelper.CauseForPullActionResolvedStrategyMessage, documentSyncItem,
                    "Create new version of document from context menu");

                // Runs after the storage is closed. The server info fetched before the pull is the
                // one CanCreateNewVersion later checks.
                pullSynchronizer.SynchronizeDocument(documentSyncItem)
                    .Subscribe(createNewVersionSyncResult =>
                        ProcessCreateNewVersionSyncResult(createNewVersionSyncResult, documentSyncItem, ndDocumentInfo));
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
            }
        }

        /// <summary>
        /// Treats a null check-out info as not checked out, unless userId is also null, in which
        /// case null == null gives true.
        /// </summary>
        private bool IsDocumentCheckedOutToUser(NdCheckedOutInfo ndCheckedOutInfo, string userId)
        {
            return ndCheckedOutInfo?.By == userId;
        }

        /// <summary>
        /// Uses the same success rule as the check-out flow: the overall flag must be true, and
        /// there must be no failed actions and no long-path items.
        /// </summary>
        private void ProcessCreateNewVersionSyncResult(PullSyncResult createNewVersionSyncResult, SyncItem documentSyncItem,
            NdDocumentInformation ndDocumentInfo)
        {
            bool isDocumentUpdatedSuccessfully = createNewVersionSyncResult.AreAllChangesPulledSuccessfully
                && !createNewVersionSyncResult.FailedPullActions.Any()
                && !createNewVersionSyncResult.LongPathItems.Any();

            if (createNewVersionSyncResult.LongPathItems.Any())
            {
                ShowLongPathItemsNotification(createNewVersionSyncResult);
            }

            if (!isDocumentUpdatedSuccessfully)
            {
                notificationProvider.ShowErrorBalloonMessageForItem(documentSyncItem.LocalName, Resources.UnableToCreateNewVersionSyncFailedMessage);
                return;
            }

            SyncItem updatedSyncItem = GetSyncItemFromStorage(documentSyncItem);
            if (updatedSyncItem == null)
            {
                actionLogger.Log(ActionTextHelper.DocumentSyncItemWasNotFoundInDb);
                return;
            }

            CreateNewVersionForSynchronizedDocument(updatedSyncItem, ndDocumentInfo);
        }

        /// <summary>
        /// One storage context covers the version creation, the SyncMod updates and the check-out
        /// record, which are saved together once. The local file is opened only after that storage
        /// is disposed.
        /// </summary>
        private void CreateNewVersionForSynchronizedDocument(SyncItem documentSyncItem, NdDocumentInformation ndDocumentInfo)
        {
            string filePath;
            using (var db = ndSyncStorageProvider.GetNdSyncStorage())
            {
                var createNewVersionOperationResult = CreateNewVersionOfDocument(ndDocumentInfo, documentSyncItem, db);
                if (!createNewVersionOperationResult.HasResult)
                {
                    // A failed validation or REST call shows its message and leaves the storage
                    // unsaved.
                    ShowCreateNewVersionFailedMessage(createNewVersionOperationResult.Status, documentSyncItem);
                    return;
                }

                var synchronizedItemsToUpdate = db.SyncItems.GetSynchronizedItemsByEnvelopeId(documentSyncItem.EnvelopeId, documentSyncItem.UserId);
                // Copies the SyncMod returned for the new version onto every synchronized item
                // that has this envelope id and user.
                foreach (var syncItem in synchronizedItemsToUpdate)
                {
                    syncItem.SyncMod = createNewVersionOperationResult.Result.SyncMod;
                }

                // Records the check-out only if none exists yet, so the later check-in and
                // new-version flows treat the document as checked out via this client.
                if (!IsDocumentCheckedOutViaNdSync(documentSyncItem, db))
                {
                    SaveCheckedOutDocumentInfo(documentSyncItem, db);
                }
                db.SaveChanges();
            }
            actionLogger.Log(ActionTextHelper.DocumentNewVersionCreatedMessage);
            filePath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
            processesHelper.StartProcess(filePath);
        }

        /// <summary>
        /// When validation fails, no REST call is made, and a result carrying only the failure
        /// status is returned. The caller maps that status to a message.
        /// </summary>
        private OperationResult<NdDocumentStat> CreateNewVersionOfDocument(NdDocumentInformation ndDocumentInformation,
            SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {

            OperationStatus failedOperationStatus;
            if (!CanCreateNewVersion(ndDocumentInformation, documentSyncItem, ndSyncStorage, out failedOperationStatus))
            {
                return new OperationResult<NdDocumentStat>
                {
                    Status = failedOperationStatus
                };
            }

            string versionExtension = environmentHelper.GetFileExtensionWithoutLeadingDot(documentSyncItem.LocalName);
            return ndSyncClient.CallRestSafely(client => client.CreateDocumentVersionFromOfficialVersion(documentSyncItem.EnvelopeId, versionExtension, true, true));
        }

        /// <summary>
        /// The checks run in a fixed order: signed, archived, edit permission, legal hold, then
        /// check-out, and the first one that fails sets the status. With two permission entries of
        /// which one lacks Edit, the result is NotEnoughPermissions. A check-out by the same user
        /// still fails with CheckOutFailed if there is no local record.
        /// </summary>
        private bool CanCreateNewVersion(NdDocumentInformation ndDocumentInformation, SyncItem documentSyncItem, INdSyncStorage ndSyncStorage, out OperationStatus failedOperationStatus)
        {
            failedOperationStatus = OperationStatus.None;

            if (ndDocumentInformation.Misc.IsSigned)
            {
                failedOperationStatus = OperationStatus.DocumentIsSigned;
                return false;
            }

            if (ndDocumentInformation.Misc.IsArchived)
            {
                failedOperationStatus = OperationStatus.DocumentIsArchived;
                return false;
            }

            if (ndDocumentInformation.Permissions.Any(permission => !permission.Edit))
            {
                failedOperationStatus = OperationStatus.NotEnoughPermissions;
                return false;
            }

            if (ndDocumentInformation.Misc.IsHold)
            {
                failedOperationStatus = OperationStatus.DocumentIsOnLegalHold;
                return false;
            }

            var checkedOutInfo = ndDocumentInformation.CheckedOut;
            if (checkedOutInfo != null && (checkedOutInfo.By != documentSyncItem.UserId || !IsDocumentCheckedOutViaNdSync(documentSyncItem, ndSyncStorage)))
            {
                failedOperationStatus = OperationStatus.CheckOutFailed;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A local record means the check-out was made through this client.
        /// </summary>
        private bool IsDocumentCheckedOutViaNdSync(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage)
        {
            return GetCheckedOutDocumentInfo(documentSyncItem, ndSyncStorage) != null;
        }

        /// <summary>
        /// The four content restrictions share one edit-conflict text, and CheckOutFailed has its
        /// own text. Every other status, including REST failures, falls back to the generic
        /// message.
        /// </summary>
        private void ShowCreateNewVersionFailedMessage(OperationStatus createNewVersionFailedStatus, SyncItem documentSyncItem)
        {
            string errorMessageToShow;
            switch (createNewVersionFailedStatus)
            {
                case OperationStatus.NotEnoughPermissions:
                case OperationStatus.DocumentIsOnLegalHold:
                case OperationStatus.DocumentIsSigned:
                case OperationStatus.DocumentIsArchived:
                    errorMessageToShow = Resources.UnableToCreateNewVersionEditConflictMessage;
                    break;
                case OperationStatus.CheckOutFailed:
                    errorMessageToShow = Resources.UnableToCreateNewVersionCheckedOutConflictMessage;
                    break;
                default:
                    errorMessageToShow = Resources.UnableToCreateNewVersionMessage;
                    break;
            }
            notificationProvider.ShowErrorBalloonMessageForItem(documentSyncItem.LocalName, errorMessageToShow);
        }

        /// <summary>
        /// Sorting descending on the bool puts containers first. For example, document "a.txt" and
        /// container "Folder" give "Folder, a.txt".
        /// </summary>
        private string GetFilesOrDocumentsNames(List<SyncItem> syncItemsToDelete)
        {
            return string.Join(", ", syncItemsToDelete.OrderByDescending(k => k.IsContainer).
                Select(k => k.LocalName).ToArray());
        }

        /// <summary>
        /// Returns true only when the user answers OK. An empty list, a null item, a Cancel answer
        /// or any exception from the dialog returns false, so nothing is deleted.
        /// </summary>
        private bool DeleteItemConfirmation(List<SyncItem> syncItemsToDelete)
        {
            try
            {
                if (!syncItemsToDelete.Any())
                    return false;
                // Several items share one generic message with all their names in the caption. A
                // single item gets a folder or document message with its own name.
                if (syncItemsToDelete.Count > 1)
                {
                    if (dialogFactory.ShowMessageBox(Resources.DeleteDocumentsConfirmationMessage,
                            string.Format(Resources.NdSyncFormattedCaption, GetFilesOrDocumentsNames(syncItemsToDelete)),
                            MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                        return false;
                }
                else
                {
                    var syncItem = syncItemsToDelete.FirstOrDefault();
                    if (syncItem == null)
                        return false;
                    var fileName = syncItem.LocalName;
                    var confirmationMessage = syncItem.IsContainer
                        ? Resources.DeleteFolderConfirmationMessage
                        : Resources.DeleteDocumentConfirmationMessage;
                    if (dialogFactory.ShowMessageBox(confirmationMessage,
                            string.Format(Resources.NdSyncFormattedCaption, fileName),
                            MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                        return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The local delete runs first; if it throws, no push action is queued. When it succeeds, a
        /// permanent-delete action carrying the item's and its parent's envelope ids is queued for
        /// the push synchronizer.
        /// </summary>
        private void DeleteItem(SyncItem syncItemToDelete)
        {
            string syncItemFullPath = pathHelper.GetFileSystemFullPath(syncItemToDelete.RelativePath);
            ndSyncFileSystemOperationHelper.DeleteItem(syncItemFullPath, !syncItemToDelete.IsContainer, true);
            var pushActionInfo = new PushActionInfo(PushActionType.DeletePermanently, syncItemToDelete.RelativePath, syncItemToDelete.UserId)
            {
                ItemEnvelopeId = syncItemToDelete.EnvelopeId,
                ParentContainerEnvelopeId = syncItemToDelete.ParentContainerEnvelopeId
            };
            pushSynchronizer.Enqueue(pushActionInfo);
            actionLogger.Log(ActionTextHelper.ItemDeletedUsingContextMenuMessage, syncItemToDelete.RelativePath);
        }

        private void DeleteItems(List<SyncItem> syncItemsToDelete)
        {
            if (syncItemsToDelete == null || !syncItemsToDelete.Any())
                return;
            if (DeleteItemConfirmation(syncItemsToDelete))
            {
                // Each item has its own try, so one failed delete does not stop the others.
                foreach (var syncItemToDelete in syncItemsToDelete)
                {
                    var fileName = syncItemToDelete.LocalName; //must be computed before deletion
                    try
                    {
                        DeleteItem(syncItemToDelete);
                    }
                    catch (Exception exception)
                    {
                        // Only IOException shows a warning balloon; every exception, including
                        // those, is logged.
                        if (exception is IOException)
                        {
                            notificationProvider.ShowWarningBalloonMessageForItem(fileName,
                                syncItemToDelete.IsContainer
                                    ? Resources.DeleteFolderFailedMessage
                                    : Resources.DeleteDocumentFailedMessage);
                        }
                        exceptionLogger.Log(exception);
                    }
                }
            }
        }
    }
}
