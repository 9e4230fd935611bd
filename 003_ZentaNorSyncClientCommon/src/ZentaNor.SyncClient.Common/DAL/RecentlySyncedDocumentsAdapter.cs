/*
 * Keeps a per-user list of recently synced documents in the sync storage and tells the rest of the
 * client when an entry changes. Each public sync event (sync, rename, move, delete, error, unlink,
 * relink, unsync) goes through UpdateRecentlySyncedDocumentScope, which finds or creates the row,
 * applies a change, saves it and then runs a follow-up action outside the lock, usually pushing a
 * message on the global event stream. Every read and write of the storage goes through lockObject.
 * Stored rows are capped per user and email kind, and an unsync refills the freed slot from the
 * user's newest synchronized items.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IUserSettingsAdapter = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IUserSettingsAdapter;

namespace ZentaNor.SyncClient.Common.DAL
{
public class RecentlySyncedDocumentsAdapter : IRecentlySyncedDocumentsAdapter, IDisposable
{
       /// <summary>
       /// Expiry windows in seconds for ignoring actions on moved items. Documents get one hour,
       /// folders ten seconds.
       /// </summary>
       private const int ExpirationTimeForSkipDocumentActionAfterMove = 3600;
       private const int ExpirationTimeForSkipFolderActionAfterMove = 10;
       private readonly INdSyncStorage ndSyncStorage;
       private readonly IUserAdapter userAdapter;
       private readonly IEnvironmentHelper environmentHelper;
       private readonly IEventStream globalEvents;
       private readonly IUserSettingsAdapter userSettingsAdapter;
       private readonly IExceptionLogger exceptionLogger;
       private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;
       /// <summary>
       /// Guards every use of ndSyncStorage. The query and update methods take it directly or
       /// through UpdateRecentlySyncedDocumentScope.
       /// </summary>
       private readonly object lockObject = new object();

       public RecentlySyncedDocumentsAdapter(
              INdSyncStorage ndSyncStorage,
              IUserAdapter userAdapter,
              IEnvironmentHelper environmentHelper,
              IEventStream globalEvents,
              IUserSettingsAdapter userSettingsAdapter,
              IExceptionLogger exceptionLogger,
              ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
       {
              this.ndSyncStorage = ndSyncStorage;
              this.userAdapter = userAdapter;
              this.environmentHelper = environmentHelper;
              this.globalEvents = globalEvents;
              this.userSettingsAdapter = userSettingsAdapter;
              this.exceptionLogger = exceptionLogger;
              this.synchronizationFactory = synchronizationFactory;
       }

       /// <summary>
       /// Returns an empty sequence when there is no current user. Otherwise it returns that user's
       /// list, built and materialized while the lock is held.
       /// </summary>
       public IEnumerable<RecentlySyncedDocument> GetRecentlySyncedDocuments()
       {
              var currentUserIdResult = this.userAdapter.GetCurrentUserId();
              if (!currentUserIdResult.HasResult)
              {
                     return Enumerable.Empty<RecentlySyncedDocument>();
              }

              var currentUserId = currentUserIdResult.Result;
              lock (this.lockObject)
              {
                     return this.GetUserRecentlySyncedDocuments(currentUserId);
              }
       }

       /// <summary>
       /// Returns false when there is no current user, so the caller's action on the item goes
       /// ahead.
       /// </summary>
       public bool IgnoreActionForMovedItem(string itemId)
       {
              var currentUserIdResult = this.userAdapter.GetCurrentUserId();
              if (!currentUserIdResult.HasResult)
              {
                     return false;
              }

              var currentUserId = currentUserIdResult.Result;
              lock (this.lockObject)
              {
                     return this.IgnoreUserActionForMovedItem(currentUserId, itemId);
              }
       }

       /// <summary>
       /// True while a recent Moved row for this user and item is still inside its expiry window.
       /// The timestamp comes from the local clock, written by MoveFolder or MoveDocument, and it
       /// is compared against DateTime.Now. For example, a document moved at 10:00:00 is skipped
       /// until 11:00:00, and a folder until 10:00:10.
       /// </summary>
       private bool IgnoreUserActionForMovedItem(string userId, string itemId)
       {
              // Only rows still in Moved status match. A later sync, rename, delete or error
              // overwrites the status and ends the skip before the window runs out.
              var recentSyncItem = this.ndSyncStorage.RecentlySyncedDocuments.FirstOrDefault(document => document.UserId == userId && document.EnvelopeId == itemId && document.Status == RecentlySyncedDocumentStatus.Moved);
              if (recentSyncItem == null)
              {
                     return false;
              }

              var recentSyncItemDate = new DateTime(recentSyncItem.LastEventDateUtcTicks);
              // IsFolder is set only by MoveFolder, so only rows it touched get the short window.
              if (recentSyncItem.IsFolder)
              {
                     return recentSyncItemDate.AddSeconds(ExpirationTimeForSkipFolderActionAfterMove) > DateTime.Now;
              }

              return recentSyncItemDate.AddSeconds(ExpirationTimeForSkipDocumentActionAfterMove) > DateTime.Now;
       }

       /// <summary>
       /// Newest 50 rows by LastUpdatedUtcTicks. When the user's setting excludes emails, folders
       /// are dropped as well. ToList runs the query immediately, so the caller's lock covers the
       /// database read.
       /// </summary>
       private IEnumerable<RecentlySyncedDocument> GetUserRecentlySyncedDocuments(string userId)
       {
              var queryableRecentlySyncedDocuments = this.GetRecentlySyncedDocumentsFromDb(userId);

              if (!this.userSettingsAdapter.ShouldIncludeEmailsInTheActivityCenter(userId))
              {
                     queryableRecentlySyncedDocuments = queryableRecentlySyncedDocuments.Where(document => !document.IsEmail && !document.IsFolder);
              }

              return queryableRecentlySyncedDocuments.OrderByDescending(document => document.LastUpdatedUtcTicks).Take(50).ToList();
       }

       /// <summary>
       /// Deferred query; nothing runs until the caller enumerates it.
       /// </summary>
       private IQueryable<RecentlySyncedDocument> GetRecentlySyncedDocumentsFromDb(string userId)
       {
              return this.ndSyncStorage.RecentlySyncedDocuments.Where(document => document.UserId == userId);
       }

       /// <summary>
       /// Creates the row if missing, marks it Synced, copies the item's source and update time,
       /// and stamps the event time.
       /// </summary>
       public void SyncDocument(SyncItem documentSyncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.Synced;
                            recentlySyncedDocument.ModificationSource = documentSyncItem.ModificationSource;
                            recentlySyncedDocument.LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
                            recentlySyncedDocument.LastEventDateUtcTicks = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).Ticks;
                     },
                     true);
       }

       /// <summary>
       /// Same as UpdateRecentlySyncedDocumentScope, with the follow-up fixed to pushing an update
       /// message.
       /// </summary>
       private void UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
              SyncItem documentSyncItem,
              Action<RecentlySyncedDocument> updateRecentlySyncedDocumentAction,
              bool shouldCreateRecentlySyncedDocumentIfMissing,
              bool shouldBeExecutedInsideLock = true)
       {
              this.UpdateRecentlySyncedDocumentScope(
                     documentSyncItem,
                     updateRecentlySyncedDocumentAction,
                     shouldCreateRecentlySyncedDocumentIfMissing,
                     this.PushRecentlySyncedDocumentUpdateMessageIfNeeded,
                     shouldBeExecutedInsideLock);
       }

       /// <summary>
       /// Shared update path. It returns silently on a null item. It also returns when the row is
       /// missing and creation is not allowed; in that case the finally block still releases the
       /// lock and the follow-up action does not run. Any exception, including one from the
       /// follow-up, is logged and swallowed, so callers never see a failure.
       /// </summary>
       private void UpdateRecentlySyncedDocumentScope(
              SyncItem documentSyncItem,
              Action<RecentlySyncedDocument> updateRecentlySyncedDocumentAction,
              bool shouldCreateRecentlySyncedDocumentIfMissing,
              Action<RecentlySyncedDocument> postUpdateAction = null,
              bool shouldBeExecutedInsideLock = true)
       {
              if (documentSyncItem == null)
              {
                     return;
              }

              try
              {
                     RecentlySyncedDocument recentlySyncedDocument;
                     try
                     {
                            // Passing false is for callers that already hold lockObject, as
                            // ProcessUnsyncedRecentlySyncedDocument does.
                            if (shouldBeExecutedInsideLock)
                            {
                                   Monitor.Enter(this.lockObject);
                            }

                            recentlySyncedDocument = this.GetRecentlySyncedDocument(documentSyncItem);
                            if (recentlySyncedDocument == null)
                            {
                                   if (!shouldCreateRecentlySyncedDocumentIfMissing)
                                   {
                                          return;
                                   }

                                   // New rows are saved at once by SaveRecentlySyncedDocument,
                                   // which also trims old rows, before the update action runs and
                                   // a second SaveChanges stores its changes.
                                   recentlySyncedDocument = new RecentlySyncedDocument(documentSyncItem, this.environmentHelper);
                                   this.SaveRecentlySyncedDocument(recentlySyncedDocument);
                            }

                            updateRecentlySyncedDocumentAction(recentlySyncedDocument);
                            this.ndSyncStorage.SaveChanges();
                     }
                     finally
                     {
                            if (shouldBeExecutedInsideLock)
                            {
                                   Monitor.Exit(this.lockObject);
                            }
                     }

                     // Runs after the lock is released, so event handlers triggered here do not
                     // run under lockObject.
                     postUpdateAction?.Invoke(recentlySyncedDocument);
              }
              catch (Exception exception)
              {
                     this.exceptionLogger.Log(exception, true, false);
              }
       }

       /// <summary>
       /// Skips the message for an email when the owner's setting leaves emails out of the activity
       /// center. Every other row is pushed.
       /// </summary>
       private void PushRecentlySyncedDocumentUpdateMessageIfNeeded(RecentlySyncedDocument recentlySyncedDocument)
       {
              if (recentlySyncedDocument.IsEmail && !this.userSettingsAdapter.ShouldIncludeEmailsInTheActivityCenter(recentlySyncedDocument.UserId))
              {
                     return;
              }

              this.globalEvents.Push(
                     new RecentlySyncedDocumentUpdatedMessage
                     {
                            UpdatedRecentlySyncedDocument = recentlySyncedDocument
                     });
       }

       /// <summary>
       /// A row is identified by envelope id together with user id, so the same envelope can have a
       /// separate row for each user.
       /// </summary>
       private RecentlySyncedDocument GetRecentlySyncedDocument(SyncItem documentSyncItem)
       {
              return this.ndSyncStorage.RecentlySyncedDocuments.FirstOrDefault(recentlySyncedDocument =>
                     recentlySyncedDocument.EnvelopeId == documentSyncItem.EnvelopeId &&
                     recentlySyncedDocument.UserId == documentSyncItem.UserId);
       }

       /// <summary>
       /// Keeps at most 50 rows per user for each email kind. Before adding, everything past the 49
       /// newest by LastUpdatedUtcTicks is removed. For example, with 50 stored non-email rows,
       /// Skip(49) yields the single oldest, which is deleted, and the new row brings the count
       /// back to 50. The new row is added whatever its own timestamp.
       /// </summary>
       private void SaveRecentlySyncedDocument(RecentlySyncedDocument recentlySyncedDocument)
       {
              var recentlySyncedDocumentsToRemove = this.ndSyncStorage.RecentlySyncedDocuments
                     .Where(documentInDb => documentInDb.UserId == recentlySyncedDocument.UserId && documentInDb.IsEmail == recentlySyncedDocument.IsEmail)
                     .OrderByDescending(document => document.LastUpdatedUtcTicks).Skip(49);
              this.ndSyncStorage.RecentlySyncedDocuments.RemoveRange(recentlySyncedDocumentsToRemove);
              this.ndSyncStorage.RecentlySyncedDocuments.Add(recentlySyncedDocument);
              this.ndSyncStorage.SaveChanges();
       }

       /// <summary>
       /// Copies both names from the item and marks the row Renamed, creating it if missing.
       /// </summary>
       public void RenameDocument(SyncItem documentSyncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.NdName = documentSyncItem.NdName;
                            recentlySyncedDocument.LocalName = documentSyncItem.LocalName;
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.Renamed;
                            recentlySyncedDocument.ModificationSource = documentSyncItem.ModificationSource;
                            recentlySyncedDocument.LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
                            recentlySyncedDocument.LastEventDateUtcTicks = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).Ticks;
                     },
                     true);
       }

       /// <summary>
       /// Like MoveDocument, but also flags the row as a folder, which gives it the ten-second skip
       /// window. ModificationSource is left unchanged here.
       /// </summary>
       public void MoveFolder(SyncItem syncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     syncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.ParentContainerEnvelopeId = syncItem.ParentContainerEnvelopeId;
                            recentlySyncedDocument.LocalName = syncItem.LocalName;
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.Moved;
                            recentlySyncedDocument.LastUpdatedUtcTicks = syncItem.LastUpdatedUtcTicks;
                            recentlySyncedDocument.LastEventDateUtcTicks = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).Ticks;
                            recentlySyncedDocument.IsFolder = true;
                     },
                     true);
       }

       /// <summary>
       /// Records the new parent and local name and marks the row Moved. The event time it stamps
       /// starts the one-hour window checked by IgnoreUserActionForMovedItem.
       /// </summary>
       public void MoveDocument(SyncItem documentSyncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.ParentContainerEnvelopeId = documentSyncItem.ParentContainerEnvelopeId;
                            recentlySyncedDocument.LocalName = documentSyncItem.LocalName;
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.Moved;
                            recentlySyncedDocument.LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
                            recentlySyncedDocument.LastEventDateUtcTicks = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).Ticks;
                     },
                     true);
       }

       /// <summary>
       /// Marks the row Deleted rather than removing it, so it stays in the list. The row is
       /// created if missing.
       /// </summary>
       public void DeleteDocument(SyncItem documentSyncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.Deleted;
                            recentlySyncedDocument.ModificationSource = documentSyncItem.ModificationSource;
                            recentlySyncedDocument.LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
                            recentlySyncedDocument.LastEventDateUtcTicks = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc).Ticks;
                     },
                     true);
       }

       /// <summary>
       /// Removes the user's row without ever creating one. The list of the user's rows is taken
       /// inside the update action, before SaveChanges commits the removal. The follow-up then
       /// refills the slot and announces the changes. The variable starts as an empty sequence
       /// because a lambda can only capture a variable that has been assigned.
       /// </summary>
       public void UnsyncDocument(SyncItem documentSyncItem)
       {
              var userRecentlySyncedDocumentsBeforeUnsync = Enumerable.Empty<RecentlySyncedDocument>();
              this.UpdateRecentlySyncedDocumentScope(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            this.ndSyncStorage.RecentlySyncedDocuments.Remove(recentlySyncedDocument);
                            userRecentlySyncedDocumentsBeforeUnsync = this.GetUserRecentlySyncedDocuments(recentlySyncedDocument.UserId);
                     },
                     false,
                     unsyncedRecentlySyncedDocument => this.ProcessUnsyncedRecentlySyncedDocument(unsyncedRecentlySyncedDocument, userRecentlySyncedDocumentsBeforeUnsync));
       }

       /// <summary>
       /// Runs only after the row was removed and saved, outside the lock taken by
       /// UpdateRecentlySyncedDocumentScope. It announces the unsync first and then takes
       /// lockObject for the refill and the diff.
       /// </summary>
       private void ProcessUnsyncedRecentlySyncedDocument(RecentlySyncedDocument unsyncedRecentlySyncedDocument, IEnumerable<RecentlySyncedDocument> recentlySyncedDocumentsBeforeUnsync)
       {
              this.globalEvents.Push(new SyncedDocumentUnsyncedMessage { DocumentEnvelopeId = unsyncedRecentlySyncedDocument.EnvelopeId });

              lock (this.lockObject)
              {
                     // The query selects the user's synchronized, linked, non-container items,
                     // newest first. RefreshMode.StoreWins makes store values replace any cached
                     // entity values when the model refreshes.
                     var model = new SynchronizationFunctionModel<List<SyncItem>>().InitModel(
                            this.ndSyncStorage,
                            typeof(SyncItem),
                            () => this.ndSyncStorage.SyncItems.Where(item => item.UserId == unsyncedRecentlySyncedDocument.UserId && !item.IsContainer && item.IsSynchronized && item.IsLinked)
                                   .OrderByDescending(item => item.LastUpdatedUtcTicks).ToList(),
                            RefreshMode.StoreWins);
                     var userRecentSyncItems = this.synchronizationFactory
                                                 .CreateSynchronizationFunction(model)
                                                 .GetFunction();
                     // Only rows of the same email kind as the removed one are considered,
                     // matching the per-kind cap in SaveRecentlySyncedDocument.
                     var currentRecentlySyncedDocuments =
                           this.GetRecentlySyncedDocumentsFromDb(unsyncedRecentlySyncedDocument.UserId)
                               .Where(document => document.IsEmail == unsyncedRecentlySyncedDocument.IsEmail)
                               .ToList();

                     foreach (var userRecentSyncItem in userRecentSyncItems)
                     {
                            // Picks the newest item that is not a shortcut, has the same email
                            // kind judged by its local name, and has no row yet.
                            if (!userRecentSyncItem.IsShortcut &&
                                this.environmentHelper.IsEmail(userRecentSyncItem.LocalName) == unsyncedRecentlySyncedDocument.IsEmail &&
                                !currentRecentlySyncedDocuments.Any(document => document.EnvelopeId == userRecentSyncItem.EnvelopeId))
                            {
                                   // The no-op update and follow-up only create and save the row
                                   // through SaveRecentlySyncedDocument. Passing false for the
                                   // lock flag is needed because lockObject is already held here.
                                   this.UpdateRecentlySyncedDocumentScope(
                                          userRecentSyncItem,
                                          _ =>
                                          {
                                          },
                                          true,
                                          _ =>
                                          {
                                          },
                                          false);
                                   // At most one item is added, filling the single slot freed by
                                   // the unsync.
                                   break;
                            }
                     }

                     // Entries in the current top-50 list that Except finds no match for in the
                     // earlier list get an update message, subject to the email setting.
                     foreach (var modifiedRecentlySyncedDocument in this.GetUserRecentlySyncedDocuments(unsyncedRecentlySyncedDocument.UserId).Except(recentlySyncedDocumentsBeforeUnsync))
                     {
                            this.PushRecentlySyncedDocumentUpdateMessageIfNeeded(modifiedRecentlySyncedDocument);
                     }
              }
       }

       public void UnlinkDocument(SyncItem documentSyncItem)
       {
              this.ChangeRecentlySyncedDocumentLinkedState(documentSyncItem, false);
       }

       /// <summary>
       /// Changes only an existing row, because creation is false. The follow-up pushes a
       /// linked-status message with the envelope id and new state, and it runs only when a row was
       /// found.
       /// </summary>
       private void ChangeRecentlySyncedDocumentLinkedState(SyncItem documentSyncItem, bool isLinked)
       {
              this.UpdateRecentlySyncedDocumentScope(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.IsLinked = isLinked;
                     },
                     false,
                     recentlySyncedDocument => this.globalEvents.Push(
                            new SyncedDocumentLinkedStatusChangedMessage
                            {
                                   DocumentEnvelopeId = recentlySyncedDocument.EnvelopeId,
                                   IsLinked = isLinked
                            }),
                     true);
       }
       
       public void RelinkDocument(SyncItem documentSyncItem)
       {
              this.ChangeRecentlySyncedDocumentLinkedState(documentSyncItem, true);
       }

       /// <summary>
       /// Sets only the status and update time. LastEventDateUtcTicks and ModificationSource keep
       /// their previous values, and the row is created if missing.
       /// </summary>
       public void DocumentSyncingError(SyncItem documentSyncItem)
       {
              this.UpdateRecentlySyncedDocumentScopeWithPushingUpdateMessage(
                     documentSyncItem,
                     recentlySyncedDocument =>
                     {
                            recentlySyncedDocument.Status = RecentlySyncedDocumentStatus.ErrorSyncing;
                            recentlySyncedDocument.LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
                     },
                     true);
       }

       /// <summary>
       /// Disposes the storage passed in at construction, so the adapter must not be used after
       /// this call.
       /// </summary>
       public void Dispose()
       {
              this.ndSyncStorage.Dispose();
       }
}
}
