/*
 * Tops up each synchronized container of the current user towards 5000 synchronized documents by
 * queuing push actions for documents that are not yet synchronized.
 * FillSyncListUpToLimitForContainers finds containers holding linked, unsynchronized documents and
 * counts the documents already synchronized in each. It then picks the newest eligible
 * unsynchronized documents to fill the remaining slots, filters them through path, existence and
 * size checks on the local file, and hands them to the push synchronizer.
 * DoesContainerSyncedDocumentsCountExceedLimitation applies the same cap to a single container.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
	public class SynchronizationHelper : ISynchronizationHelper
	{
		/// <summary>
		/// Per-container cap on synchronized documents, shared by the fill and by the limit check.
		/// </summary>
		private const int MaxSynchronizedDocumentsInFolderNumber = 5000;

		private readonly IUserAdapter userAdapter;
		private readonly IUnityContainer unityContainer;
		private readonly IPathHelper pathHelper;
		private readonly IEnvironmentHelper environmentHelper;
		private readonly IPushSynchronizer pushSynchronizer;
		/// <summary>
		/// Used only for the parent container lookup in the size check; the fill resolves its own
		/// storage instance.
		/// </summary>
		private INdSyncStorage ndSyncStorage;

		public SynchronizationHelper(IUnityContainer unityContainer, IUserAdapter userAdapter, IPushSynchronizer pushSynchronizer, IPathHelper pathHelper, IEnvironmentHelper environmentHelper, INdSyncStorage ndSyncStorage)
		{
			this.unityContainer = unityContainer;
			this.userAdapter = userAdapter;
			this.pushSynchronizer = pushSynchronizer;
			this.pathHelper = pathHelper;
			this.environmentHelper = environmentHelper;
			this.ndSyncStorage = ndSyncStorage;
		}

		public void FillSyncListUpToLimitForContainers(CancellationToken cancellationToken)
		{
			// Blocks on the asynchronous result; an empty or whitespace id means nothing is
			// queued.
			var userId = userAdapter.GetCurrentUserId().Result;
			if (string.IsNullOrWhiteSpace(userId))
			{
				return;
			}

			using (var ndSyncStorage = unityContainer.Resolve<INdSyncStorage>())
			{
				foreach (var syncedContainer in GetSynchronizedContainersWithNotSyncedDocuments(ndSyncStorage.SyncItems, userId))
				{
					// Cancellation is checked between containers, so actions already enqueued for
					// earlier containers stay queued.
					if (cancellationToken.IsCancellationRequested)
					{
						return;
					}

					// Holds every non-container child, both synchronized and not; the next line
					// counts the synchronized ones among them.
					var notSyncedDocumentsInTheContainer = ndSyncStorage.SyncItems
						   .GetChildren(syncedContainer)
						   .Where(syncItem => !syncItem.IsContainer);
					var syncedDocumentsInTheContainerCount = notSyncedDocumentsInTheContainer.Count(documentSyncItem => documentSyncItem.IsSynchronized);

					if (syncedDocumentsInTheContainerCount < MaxSynchronizedDocumentsInFolderNumber)
					{
						// Example: with 4200 synchronized documents, 800 slots remain to be
						// filled.
						var requiredDocumentsInTheContainerToBeSynchronized = MaxSynchronizedDocumentsInFolderNumber - syncedDocumentsInTheContainerCount;

						// The database part excludes locked documents and unofficial version
						// copies and orders newest first. ToList materializes the rows so the
						// file-system checks run in memory. A document with a local unsynchronized
						// item id becomes RetryCreate; any other becomes Update.
						var notSyncedDocumentsUpToLimitToBeResynchronized = notSyncedDocumentsInTheContainer
							.Where(documentSyncItem => !documentSyncItem.IsSynchronized
								&& documentSyncItem.UnsyncReason != UnsyncReasonEntity.DocumentUnofficialVersionCopy
								&& documentSyncItem.UnsyncReason != UnsyncReasonEntity.DocumentLocked)
							.OrderByDescending(documentSyncItem => documentSyncItem.LastModifiedUtcTicks)
							.ToList()
							.Where(CheckIfDocumentShouldBeRetriedToSync)
							.Take(requiredDocumentsInTheContainerToBeSynchronized)
							.WithCancellation(cancellationToken)
							.Select(notSyncedDocument =>
								new PushActionInfo(
									notSyncedDocument.CheckIfHasLocalNotSyncedItemId()
										? PushActionType.RetryCreate
										: PushActionType.Update,
									notSyncedDocument.RelativePath,
									notSyncedDocument.UserId)
								{
									ItemEnvelopeId = notSyncedDocument.EnvelopeId,
									ParentContainerEnvelopeId = syncedContainer.EnvelopeId,
									IsItemFile = !notSyncedDocument.IsContainer
								});

						// The sequence after ToList is lazy, so the file checks and Take run only
						// when it is enumerated.
						pushSynchronizer.Enqueue(notSyncedDocumentsUpToLimitToBeResynchronized);
					}
				}
			}
		}

		/// <summary>
		/// Warning, this logic is intentionally wrapped in a way that we will retry sync only documents
		/// that are not zero byte items.
		/// </summary>
		private bool CheckIfDocumentShouldBeRetriedToSync(SyncItem documentSyncItem)
		{
			var documentFileFullPath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);

			// Evaluation short-circuits: a path that is too long is never checked for existence or
			// size.
			return CheckIfDocumentFitsInPathLengthLimit(documentFileFullPath)
					&& pathHelper.FileExists(documentFileFullPath)
					&& CheckIfDocumentFitsInFileSizeLimitations(documentSyncItem, documentFileFullPath);
		}

		private bool CheckIfDocumentFitsInPathLengthLimit(string documentFileFullPath)
		{
			return !pathHelper.CheckIfItemPathIsTooLong(documentFileFullPath, true);
		}

		private bool CheckIfDocumentFitsInFileSizeLimitations(SyncItem documentSyncItem, string documentFileFullPath)
		{
			// The parent is looked up by user id and parent envelope id; when no container is
			// found, a null cabinet id goes to the size check.
			var parentContainer = ndSyncStorage.NdContainers.Find(documentSyncItem.UserId, documentSyncItem.ParentContainerEnvelopeId);

			// Documents previously marked as zero-byte files are excluded even if they now fit the
			// size limit.
			return environmentHelper.DoesFileSizeFitInNdWebSizeLimit(documentFileFullPath, parentContainer?.GetCabinetId())
				&& !CheckIfZeroByteDocumentFile(documentSyncItem);
		}

		private bool CheckIfZeroByteDocumentFile(SyncItem documentSyncItem) =>
			documentSyncItem.UnsyncReason == UnsyncReasonEntity.ZeroByteFile;

		/// <summary>
		/// Returns true at exactly 5000 synchronized documents too, matching the fill, which adds
		/// nothing once the count reaches the cap.
		/// </summary>
		public bool DoesContainerSyncedDocumentsCountExceedLimitation(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage)
		{
			return ndSyncStorage.SyncItems.GetChildren(containerSyncItem)
					.Count(childSyncItem => !childSyncItem.IsContainer && childSyncItem.IsSynchronized)
					>= MaxSynchronizedDocumentsInFolderNumber;
		}

		/// <summary>
		/// Joins each unsynchronized linked document to its synchronized parent container; Distinct
		/// makes a container with many such documents appear only once.
		/// </summary>
		private IQueryable<SyncItem> GetSynchronizedContainersWithNotSyncedDocuments(DbSet<SyncItem> syncItemsDbSet, string userId)
		{
			return syncItemsDbSet
				.Where(i => !i.IsContainer && !i.IsSynchronized && i.UserId == userId && i.IsLinked)
				.Join(syncItemsDbSet.GetSynchronizedContainers(userId),
											doc => doc.ParentContainerEnvelopeId,
											container => container.EnvelopeId,
											(document, container) => container)
				.Distinct();
		}
	}
}
