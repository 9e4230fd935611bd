/*
 * Keeps a set of tracked documents and polls them on a timer. Once a document's file is no longer
 * reported in use, it runs that document's close action. Adding a document whose key already
 * exists replaces the old entry. Start arms a one-shot timer, and each check re-arms it when it
 * ends, but only while the manager is active. As a result, checks never overlap and Stop ends the
 * cycle.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager
{
	public class OpenedDocumentsManager : IOpenedDocumentsManager
	{
		private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
		private readonly IPathHelper pathHelper;
		private readonly IExceptionLogger exceptionLogger;

		private readonly ConcurrentDictionary<string, IOpenedDocument> openedDocuments;
		private readonly Timer checkOpenedDocumentsTimer;
		private readonly TimeSpan checkOpenedFilesInterval;

		/// <summary>
		/// Read and written under lockObject together with the timer changes, so a check that
		/// finishes during Stop cannot re-arm the timer.
		/// </summary>
		private volatile bool isActivated;
		private object lockObject;

		public OpenedDocumentsManager(
			INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
			IPathHelper pathHelper,
			IExceptionLogger exceptionLogger)
		{
			this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
			this.pathHelper = pathHelper;
			this.exceptionLogger = exceptionLogger;

			openedDocuments = new ConcurrentDictionary<string, IOpenedDocument>();
			// Created without a due time, so no check runs until Start sets one.
			checkOpenedDocumentsTimer = new Timer(_ => CheckOpenedDocuments());
			checkOpenedFilesInterval = TimeSpan.FromSeconds(5);
			isActivated = false;
			lockObject = new object();
		}

		public void Start()
		{
			lock (lockObject)
			{
				checkOpenedDocumentsTimer.Change(checkOpenedFilesInterval, Timeout.InfiniteTimeSpan);
				isActivated = true;
			}
		}

		public void Stop()
		{
			lock (lockObject)
			{
				checkOpenedDocumentsTimer.Change(Timeout.Infinite, Timeout.Infinite);
				isActivated = false;
			}
		}

		public void ClearOpenedDocuments()
		{
			openedDocuments.Clear();
		}

		public void AddOpenedDocument(IOpenedDocument openedDocument)
		{
			var openedDocumentKey = GetOpenedDocumentKey(openedDocument);

			openedDocuments.AddOrUpdate(openedDocumentKey, openedDocument, (_, __) => openedDocument);			
		}

		public void RemoveOpenedDocumentWithEnvelopeId(string documentEnvelopeId)
		{
			RemoveOpenedDocumentByKey(documentEnvelopeId);			
		}

		public void RemoveOpenedDocumentWithFullPath(string fileFullPath)
		{
			RemoveOpenedDocumentByKey(fileFullPath);			
		}

		private void CheckOpenedDocuments()
		{
			try
			{
				// A ConcurrentDictionary may be enumerated while entries are removed, so removals
				// inside the loop do not break iteration.
				foreach (var openedDocument in openedDocuments)
				{
					try
					{
						// Documents whose item is gone or whose file is missing are dropped
						// without running their close action.
						if (!CheckIfOpenedDocumentExist(openedDocument.Value))
						{
							RemoveOpenedDocumentByKey(openedDocument.Key);
							continue;
						}

						if (CheckIfDocumentIsOpened(openedDocument.Value))
						{
							continue;
						}

						// The entry is removed before OnCloseAction runs, so a close action that
						// throws is logged and not retried on the next check.
						RemoveOpenedDocumentByKey(openedDocument.Key);
						openedDocument.Value.OnCloseAction();
					}
					catch (Exception exception)
					{
						exceptionLogger.Log(exception, true, false);
					}
				}
			}
			catch (Exception exception)
			{
				exceptionLogger.Log(exception, true, false);
			}
			finally
			{
				lock (lockObject)
					if (isActivated)
					{
						checkOpenedDocumentsTimer.Change(checkOpenedFilesInterval, Timeout.InfiniteTimeSpan);
					}
			}
		}

		private bool CheckIfOpenedDocumentExist(IOpenedDocument openedDocument)
		{
			var actualFileFullPath = openedDocument.GetActualFileFullPath();
			if (string.IsNullOrWhiteSpace(actualFileFullPath))
			{
				return false;
			}

			// The tracked path is refreshed from the lookup before the existence check, so the
			// in-use test that follows uses that same path.
			openedDocument.FileFullPath = actualFileFullPath;

			return pathHelper.FileExists(actualFileFullPath);
		}

		private bool CheckIfDocumentIsOpened(IOpenedDocument openedDocument)
		{			
			return ndSyncFileSystemOperationHelper.FileInUse(openedDocument.FileFullPath);
		}

		private void RemoveOpenedDocumentByKey(string openedDocumentKey)
		{
			IOpenedDocument removedOpenedDocument;
			openedDocuments.TryRemove(openedDocumentKey, out removedOpenedDocument);
		}

		private string GetOpenedDocumentKey(IOpenedDocument openedDocument)
		{
			// Documents are keyed by DocumentId, falling back to FileFullPath when the id is
			// blank. For example, a document with an empty DocumentId and path D:\Docs\a.docx is
			// keyed by that path. A document with a non-blank id is keyed by the id, so only
			// RemoveOpenedDocumentWithEnvelopeId matches it.
			return string.IsNullOrWhiteSpace(openedDocument.DocumentId) ? openedDocument.FileFullPath : openedDocument.DocumentId;
		}
	}
}
