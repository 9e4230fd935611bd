/*
 * Runs one pass of a cabinet's raw synchronization. It loads the cabinet and its raw sync status,
 * runs one page of the remote raw search from the stored Servermod, and enqueues a
 * SynchronizeDocumentJob for each new envelope that passes the filters. The static helpers open a
 * session with a fresh status row whose FinishServermod is set to the cabinet's SyncMod at that
 * moment, which caps the range to sync. Each pass saves its counters and then either the next
 * Servermod or the finish time. A pass that is not finished enqueues another run of this job, so
 * the chain goes on until the search reports completion or passes the cap. A RawSearchSplunkEvent
 * collects failed and filtered envelopes for reporting.
 */
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace ZentaNor.LDService.SyncService.Jobs
{
	[DisableConcurrentResourceExecution("CabinetRaw:{0}", 1)]
	internal class SynchronizeRawCabinetJob : BaseServiceJob
	{
		private readonly IOperationalDradaZosFactory clientsFactory;
		private readonly IServiceSettingsManager serviceSettingsManager;

		/// <summary>
		/// A null status means no session was ever opened; a status with a finish time means the
		/// last session has closed.
		/// </summary>
		public static bool IsSyncSessionOpened(Cabinet cabinet)
		{
			if (cabinet.RawSyncStatus != null)
			{
				return cabinet.RawSyncStatus.SyncJobFinishedUtc == null;
			}
			return false;
		}

		/// <summary>
		/// Does nothing while a session is open. Otherwise it replaces any old status with one that
		/// starts at Servermod 0, so the search restarts from the beginning. The cabinet must be
		/// tracked by dbContext for SaveChanges to store the new row.
		/// </summary>
		public static void OpenSyncSessionIfNeeded(
			System.Data.Entity.DbContext dbContext,
			Cabinet cabinet,
			ILogger logger)
		{
			if (IsSyncSessionOpened(cabinet))
			{
				return;
			}

			cabinet.RawSyncStatus = new CabinetRawSyncStatus
			{
				CabinetId = cabinet.Id,
				SyncJobStartedUtc = DateTime.UtcNow,
				StartServermod = 0,
				Servermod = 0,
				FinishServermod = cabinet.SyncMod,
				SyncSessionKey = Guid.NewGuid()
			};
			dbContext.SaveChanges();

			logger.Log(cabinet.Id, null, LogLevel.Debug, "Raw synchronization has been started");
		}

		/// <summary>
		/// Documents with zero size and exactly this Modified value are skipped in EnqueueItems.
		/// </summary>
		private readonly DateTime NDMinDate = new DateTime(1899, 12, 30, 0, 0, 0, DateTimeKind.Utc);

		public SynchronizeRawCabinetJob(
			[NotNull] IStorageContextFactory contextFactory,
			[NotNull] IBackgroundJobClient backgroundJobClient,
			[NotNull] IOperationalDradaZosFactory clientsFactory,
			[NotNull] IServiceSettingsManager serviceSettingsManager,
			[NotNull] ILoggerProvider loggerProvider)
			: base(contextFactory, backgroundJobClient, loggerProvider)
		{
			this.clientsFactory = Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));
			this.serviceSettingsManager = Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
		}

		[Queue("synchronization")]
		[DisplayNameResource(nameof(Resource.SynchronizeRawCabinetDisplayName))]
		public void Execute(
			[NotNullOrWhiteSpace] string cabinetId,
			IJobCancellationToken cancellationToken)
		{
			Ensure.That(cabinetId, nameof(cabinetId)).IsNotNullOrWhiteSpace();

			var jobName = string.Format(Resource.SynchronizeRawCabinetDisplayName, cabinetId);
			Logger.Log(cabinetId, null, LogLevel.Debug,
				string.Format(Resource.JobStartedLogMessage, jobName));

			Cabinet cabinet;
			// The context is disposed after these checks, so the cabinet and its status are used
			// detached afterwards, and RawServermodSearch attaches them again.
			using (var context = StorageContextFactory.GetStorageContext())
			{
				cabinet = context.Cabinets
					.Include(c => c.Repository)
					.Include(c => c.RawSyncStatus)
					.SingleOrDefault(c => c.Id == cabinetId);

				// Returning here ends the chain, because no follow-up job is enqueued.
				if (!CanPerformSyncActionsWith(cabinet, cabinetId))
					return;

				if (!CanPerformSync(cabinet, serviceSettingsManager))
					return;

				if (!IsSyncSessionOpened(cabinet))
				{
					Logger.Log(cabinet.Id, null, LogLevel.Debug, "Cannot run raw synchronization: sync Session is not opened.");

					// Do not reschedule job when session is not opened.
					return;
				}
			}

			cancellationToken.ThrowIfCancellationRequested();

			// False means pages remain. The follow-up job gets JobCancellationToken.Null because
			// Hangfire substitutes the real token when it runs the job.
			var canFinishJob = RawServermodSearch(cabinet, cancellationToken);
			if (!canFinishJob)
			{
				EnqueueJob<SynchronizeRawCabinetJob>(job => job
					.Execute(cabinetId, JobCancellationToken.Null));
			}

			Logger.Log(cabinetId, null, LogLevel.Debug,
				string.Format(Resource.JobFinishedLogMessage, jobName));
		}

		private bool RawServermodSearch(Cabinet cabinet, IJobCancellationToken cancellationToken)
		{
			var client = clientsFactory.GetOperationalDradaZoForCabinet(cabinet);

			// Asks for at most 10,000 items, starting from the Servermod saved by the previous
			// pass.
			var result = client.SyncRawSearch(
				cabinet.Id,
				cabinet.RawSyncStatus.Servermod,
				10_000,
				cancellationToken.ShutdownToken)
							.ToResultOrException();

			// Keeps only envelope ids containing "~" whose DocModNum is within the session cap.
			// For example, with FinishServermod 500 an item at 501 is dropped, so changes made
			// after the session opened are left out.
			var syncItems = result.SimpleSyncItems
				.Where(i => i.EnvId.Contains("~") && i.DocModNum <= cabinet.RawSyncStatus.FinishServermod)
				.ToList();

			var rawSearchSplunkEvent = new RawSearchSplunkEvent
			{
				SyncSessionKey = cabinet.RawSyncStatus.SyncSessionKey
			};

			// An empty page skips enqueueing, but the code below still advances or finishes the
			// session.
			if (syncItems.Any())
			{
				cancellationToken.ThrowIfCancellationRequested();

				EnqueueItems(syncItems, cabinet, client, rawSearchSplunkEvent, cancellationToken);

				if (rawSearchSplunkEvent.FailedToGetInfo.Any() || rawSearchSplunkEvent.FilteredByAttributes.Any())
				{
					LogToSplunk(client, rawSearchSplunkEvent, "Failed to process documents");
				}
			}

			bool isSyncFinished;
			long latestServermod;
			// Passing the cap ends the session even if the remote search has more pages. For
			// example, FinishServermod 500 and latestServermod 620 gives finished.
			isSyncFinished = result.IsSynchronizationFinished(cabinet.RawSyncStatus.Servermod, out latestServermod);
			if (latestServermod > cabinet.RawSyncStatus.FinishServermod)
			{
				isSyncFinished = true;
			}

			using (var context = StorageContextFactory.GetStorageContext())
			{
				// Attach snapshots the current values, so the counters changed earlier in
				// EnqueueItems must be marked as modified explicitly. Changes made after the
				// attach are picked up by SaveChanges.
				context.Cabinets.Attach(cabinet);

				context.SetIsModified(cabinet.RawSyncStatus, s => s.DocumentsCount);
				context.SetIsModified(cabinet.RawSyncStatus, s => s.SynchronizeDocumentJobsCount);

				if (isSyncFinished)
				{
					cabinet.RawSyncStatus.SyncJobFinishedUtc = DateTime.UtcNow;
				}
				else if (latestServermod != -1)
				{
					cabinet.RawSyncStatus.Servermod = latestServermod;
				}

				context.SaveChanges();
			}

			if (isSyncFinished)
			{
				LogFinish(client, rawSearchSplunkEvent, cabinet.RawSyncStatus);

				Logger.Log(cabinet.Id, null, LogLevel.Debug,
					"Raw synchronization has been finished");
			}

			return isSyncFinished;
		}

		private void EnqueueItems(
			List<NdDocumentSyncItem> syncItems,
			Cabinet cabinet,
			IOperationalDradaZoAdapter client,
			RawSearchSplunkEvent rawSearchSplunkEvent,
			IJobCancellationToken cancellationToken)
		{
			var syncItemsEnvelopes = syncItems.Select(i => i.EnvId).ToList();
			List<string> dbDocuments;
			using (var context = StorageContextFactory.GetStorageContext())
			{
				// First lookup, by envelope id: envelopes already stored for this cabinet are not
				// fetched again.
				dbDocuments = context.Documents
								.AsNoTracking()
								.Where(d => d.CabinetId == cabinet.Id
									&& syncItemsEnvelopes.Contains(d.EnvelopeId))
								.Select(d => d.EnvelopeId)
								.ToList();
			}

			// Except also drops duplicate envelope ids.
			var envelopsToEnqueue = syncItemsEnvelopes.Except(dbDocuments);
			// Envelopes whose info could not be read are missing from the result and are recorded
			// in FailedToGetInfo.
			var envelopsInfo = GetEnvelopsInfo(envelopsToEnqueue, rawSearchSplunkEvent, client, cancellationToken);
			var documentIds = envelopsInfo.Select(document => document.DocId);
			using (var context = StorageContextFactory.GetStorageContext())
			{
				// Second lookup, by document id. dbDocuments now holds stored document ids, and
				// that count is what is added to DocumentsCount below.
				dbDocuments = context.Documents
								.AsNoTracking()
								.Where(d => d.CabinetId == cabinet.Id
									&& documentIds.Contains(d.DocumentId))
								.Select(d => d.DocumentId)
								.ToList();
			}

			// Drops already stored, deleted, ndsq and ndflt documents. The query is lazy and runs
			// in the foreach below.
			var documentsToEnqueue = envelopsInfo
				.Where(d => !dbDocuments.Contains(d.DocId) && !d.Status.Deleted && !d.Attributes.Ext.Equals("ndsq", StringComparison.OrdinalIgnoreCase) && !d.Attributes.Ext.Equals("ndflt", StringComparison.OrdinalIgnoreCase));

			var enqueuedCount = 0;
			foreach (var doc in documentsToEnqueue)
			{
				// Filtered documents are reported and logged but not counted as enqueued.
				if(doc.Attributes.Size == 0 && doc.Attributes.Modified == NDMinDate)
				{
					rawSearchSplunkEvent.AddFilteredByAttributesDocument(doc);

					Logger.Log(cabinet.Id, doc.DocId, LogLevel.Trace,
								$"Document synchronization skipped. Filtered by attributes: {JsonConvert.SerializeObject(doc.Attributes, Formatting.Indented)}");
				}
				else
				{
					// First throws if the returned EnvId matches no item from the search page.
					var docModNum = syncItems.First(si => si.EnvId == doc.EnvId).DocModNum;

					EnqueueJob<SynchronizeDocumentJob>(job => job.Execute(doc.DocId, cabinet.Id, doc.EnvId, docModNum,
						JobCancellationToken.Null));

					Logger.Log(cabinet.Id, doc.DocId, LogLevel.Trace, "Document enqueued");

					enqueuedCount++;
				}
			}

			// These totals build up across all passes of a session and are reported by LogFinish.
			cabinet.RawSyncStatus.DocumentsCount += dbDocuments.Count + enqueuedCount;
			cabinet.RawSyncStatus.SynchronizeDocumentJobsCount += enqueuedCount;
		}

		private List<NdDocumentModel> GetEnvelopsInfo(
			IEnumerable<string> envelopsToEnqueue,
			RawSearchSplunkEvent rawSearchSplunkEvent,
			IOperationalDradaZoAdapter client,
			IJobCancellationToken cancellationToken)
		{
			var envelopsInfo = new List<NdDocumentModel>();

			// Each batch is one remote call. EnvironmentHelper.DocumentListBatch must be nonzero,
			// or SplitToBatches divides by zero.
			foreach (var envelopesBatch in SplitToBatches(envelopsToEnqueue, EnvironmentHelper.DocumentListBatch))
			{
				var enqueueList = envelopesBatch.ToList();

				cancellationToken.ThrowIfCancellationRequested();

				IList<NdDocumentModel> graph;

				// If a batch fails, each of its items is fetched on its own, so one bad envelope
				// does not lose the whole batch.
				try
				{
					graph = client.GetDocumentsInfo(enqueueList,
							OptionalAttributes.DeletedStatus
							| OptionalAttributes.StandardAttributes
							| OptionalAttributes.StatusAttributes,
							cancellationToken.ShutdownToken)
						.ToResultOrException();
				}
				catch (Exception exceptionDuringBatchProcessing)
				{
					Logger.Log(client.CabinetId, null, LogLevel.Trace,
						exceptionDuringBatchProcessing, $"Failed to process batch: {String.Join(",", enqueueList)}{Environment.NewLine}Processing each item separately");

					cancellationToken.ThrowIfCancellationRequested();

					graph = GetInfoByEachItem(enqueueList, rawSearchSplunkEvent, client, cancellationToken);
				}

				envelopsInfo.AddRange(graph);
			}

			return envelopsInfo;
		}

		private List<NdDocumentModel> GetInfoByEachItem(
			IList<string> envelopes,
			RawSearchSplunkEvent rawSearchSplunkEvent,
			IOperationalDradaZoAdapter client,
			IJobCancellationToken cancellationToken)
		{
			var docInfo = new List<NdDocumentModel>();

			// A failing envelope is recorded and skipped while the loop continues with the rest.
			foreach (var e in envelopes)
			{
				try
				{
					var doc = client.GetDocumentInfo(e,
						OptionalAttributes.DeletedStatus
						| OptionalAttributes.StandardAttributes
						| OptionalAttributes.StatusAttributes,
						cancellationToken.ShutdownToken)
					.ToResultOrException();

					docInfo.Add(doc);
				}
				catch (Exception exceptionDuringProcessing)
				{
					rawSearchSplunkEvent.FailedToGetInfo.Add(e);
					Logger.Log(client.CabinetId, null, LogLevel.Debug,
						exceptionDuringProcessing, $"Failed to process document: {e}");
				}

				// Checked after each item, so a shutdown is not held up by a long list of per-item
				// calls.
				cancellationToken.ThrowIfCancellationRequested();
			}
			return docInfo;
		}

		private static IEnumerable<IEnumerable<string>> SplitToBatches(
			IEnumerable<string> items,
			int batchSize)
		{
			int itemNumber = 0;
			// The counter advances once per item, so batchSize 3 with 7 items gives keys
			// 0,0,0,1,1,1,2. The counter lives in the closure, so the result is enumerated only
			// once, in GetEnvelopsInfo.
			return items.GroupBy(_ => itemNumber++ / batchSize);
		}

		private void LogFinish(
			IOperationalDradaZoAdapter client,
			RawSearchSplunkEvent rawSearchSplunkEvent,
			CabinetRawSyncStatus rawSyncStatus)
		{
			// Adds the session-wide totals and the session bounds to the final Splunk event.
			rawSearchSplunkEvent.AdditionalData.Add("TotalDocumentsCount", rawSyncStatus.DocumentsCount);
			rawSearchSplunkEvent.AdditionalData.Add("TotalEnqueuedDocumentsCount", rawSyncStatus.SynchronizeDocumentJobsCount);

			rawSearchSplunkEvent.AdditionalData.Add("SyncJobStartedUtc", rawSyncStatus.SyncJobStartedUtc);
			rawSearchSplunkEvent.AdditionalData.Add("FinishServermod", rawSyncStatus.FinishServermod);

			LogToSplunk(client, rawSearchSplunkEvent, "Synchronize raw changes job finished.");
		}

		/// <summary>
		/// Sets the cabinet and message on the event before sending it.
		/// </summary>
		private void LogToSplunk(IOperationalDradaZoAdapter client, SplunkEvent splunkEvent, string message)
		{
			splunkEvent.Cabinet = client.CabinetId;
			splunkEvent.Message = message;

			try
			{
				client.LogToSplunk(splunkEvent);
			}
			catch (Exception e)
			{
				Logger.Log(client.CabinetId, null, LogLevel.Debug, e, $"Failed to log into splunk: {JsonConvert.SerializeObject(splunkEvent, Formatting.Indented)}");
			}
		}
	}
}
