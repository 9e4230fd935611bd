/*
 * Deletes a cabinet's documents in batches and then the cabinet itself, using Hangfire jobs. The
 * static Execute registers a daily recurring job for the cabinet and triggers it at once. Each run
 * of the instance Execute removes one batch and then either enqueues itself for the next batch or,
 * when a batch comes back short, deletes the cabinet row and the recurring job. Documents are
 * removed either one by one through the document deletion job, which also deletes content, or by a
 * bulk database delete. The recurring job is also dropped when the cabinet is missing or is not
 * marked as deleting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using NLog;
using Z.EntityFramework.Plus;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution("Cabinet:{0}")]
    internal sealed class DeleteCabinetJob : BaseServiceJob
    {
        private readonly IServiceJobFactory serviceJobFactory;

        public static void Execute([NotNullOrWhiteSpace] string cabinetId, bool deleteContent, int batchSize)
        {
            EnsureThat.EnsureArg.IsNotNullOrWhiteSpace(cabinetId);

            var jobId = GetRecurringJobId(cabinetId);
            // The recurring entry is keyed by the formatted display name, so calling this again
            // for the same cabinet updates one entry instead of adding a second. Its daily
            // schedule starts the deletion again if a chain of runs stops before finishing.
            RecurringJob.AddOrUpdate<DeleteCabinetJob>(jobId, x => x.Execute(cabinetId, deleteContent, batchSize, JobCancellationToken.Null),
                ServiceCron.Daily, queue: "synchronization");
            // Trigger starts a run now instead of waiting for the daily schedule.
            RecurringJob.Trigger(jobId);
        }

        private static string GetRecurringJobId(string cabinetId)
        {
            // RemoveRecurrentTask builds its id through this same method, so registration and
            // removal always target the same entry.
            return string.Format(Properties.Resource.DeleteCabinetJobDisplayName, cabinetId);
        }

        public DeleteCabinetJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceJobFactory serviceJobFactory, [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureThat.EnsureArg.IsNotNull(serviceJobFactory);

            this.serviceJobFactory = serviceJobFactory;
        }

        [Queue("synchronization")]
        [DisplayNameResource("DeleteCabinetJobDisplayName")]
        public void Execute([NotNullOrWhiteSpace] string cabinetId, bool deleteContent, int batchSize, IJobCancellationToken cancellationToken)
        {
            EnsureThat.EnsureArg.IsNotNullOrWhiteSpace(cabinetId);
            // batchSize must be positive: with zero, the count test below could never be true, and
            // the job would re-enqueue itself without end.
            EnsureThat.EnsureArg.IsGt(batchSize, 0);

            ZentaNor.LDService.Common.LoggerExtensions.Log(Logger, cabinetId, LogLevel.Debug, string.Format(Properties.Resource.ExecutingDeleteCabinet, cabinetId, deleteContent));

            Cabinet cabinet;
            using (var context = StorageContextFactory.GetStorageContext())
            {
                // The cabinet is read with its SyncStatus and the context is then disposed, so
                // later steps work on a detached entity and attach it to a fresh context.
                cabinet = context.GetCabinet(cabinetId, c => c.SyncStatus);
            }

            if (cabinet == null)
            {
                RemoveRecurrentTask(cabinetId);
                ZentaNor.LDService.Common.LoggerExtensions.Log(Logger, cabinetId, LogLevel.Warn, string.Format(Properties.Resource.JobCabinetNotFoundMessage, cabinetId));
                return;
            }

            // Deletion only proceeds for cabinets flagged as deleting. Any other state ends the
            // recurring job without touching documents.
            if (cabinet.IsDeleting == false)
            {
                RemoveRecurrentTask(cabinetId);
                ZentaNor.LDService.Common.LoggerExtensions.Log(Logger, cabinetId, LogLevel.Warn, Properties.Resource.ExpectingDeletingCabinetState);
                return;
            }

            var entryCount = !deleteContent ? DeleteDocumentsWithoutContentDeletion(cabinetId, batchSize) :
                DeleteDocumentsWithContent(cabinetId, batchSize, cancellationToken);
            // A batch smaller than batchSize means nothing remains. With batchSize 100 and 250
            // documents, the runs return 100, 100 and 50, and the third run removes the cabinet.
            // With exactly 100 documents, a further run returns 0 and finishes.
            if (entryCount < batchSize)
            {
                RemoveCabinetAndRecurrentTask(cabinet, deleteContent);
            }
            else
            {
                // The next batch runs as a new background job instead of looping here, so each run
                // handles one batch.
                EnqueueJob<DeleteCabinetJob>(job => job.Execute(cabinet.Id, deleteContent, batchSize, JobCancellationToken.Null));
            }
        }

        private int DeleteDocumentsWithContent(string cabinetId, int batchSize, IJobCancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            List<Entry> documents;
            using (var context = StorageContextFactory.GetStorageContext())
            {
                // Only ids and modification numbers are read, through the small Entry projection,
                // and the context is disposed before the deletions begin.
                documents = context.Documents.Where(d => d.CabinetId == cabinetId)
                    .Take(batchSize).Select(d => new Entry { Id = d.DocumentId, ModificationNumber = d.ModificationNumber }).ToList();
            }
            
            foreach (var document in documents)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Each document is deleted synchronously through the document deletion job with
                // the flag set to true. The returned count is the number of documents read, not
                // the number of deletions that succeeded.
                serviceJobFactory.GetDeleteDocumentJob().Execute(document.Id, cabinetId, document.ModificationNumber, true, cancellationToken);
            }
            
            return documents.Count;
        }

        private class Entry
        {
            public string Id { get; set; }

            public long ModificationNumber { get; set; }
        }

        private int DeleteDocumentsWithoutContentDeletion(string cabinetId, int batchSize)
        {
            using (var context = StorageContextFactory.GetStorageContext())
            {
                context.Database.CommandTimeout = EnvironmentHelper.DeleteCabinetCommandTimeout;
                // Finds the id at position DeleteDocumentsCountInOneRun in id order. Deleting ids
                // up to it caps one run at that count plus one row. A null result means the
                // cabinet has no more documents than the cap, so everything left is deleted.
                var lastIdToDelete = context.Documents.Where(document => document.CabinetId == cabinetId)
                    .OrderBy(d => d.Id)
                    .Skip(EnvironmentHelper.DeleteDocumentsCountInOneRun).FirstOrDefault()?.Id;

                IQueryable<Persistence.LdServiceStorageContext.Models.Document> documentsToRemove = context.Documents
                    .Where(document => document.CabinetId == cabinetId);

                if (lastIdToDelete != null)
                {
                    documentsToRemove = documentsToRemove.Where(x => x.Id <= lastIdToDelete);
                }

                // The bulk delete runs in the database, split into batches of batchSize rows.
                var deletedCount = documentsToRemove.Delete(x => x.BatchSize = batchSize);
                // When rows remain past the cap, a short count is raised to batchSize so Execute
                // schedules another run. Example: with a cap of 1000, batchSize 5000 and 3000
                // documents, 1001 rows go, the result is 5000, and the job re-enqueues.
                return lastIdToDelete != null && deletedCount < batchSize ? batchSize : deletedCount;
            }
        }

        private void RemoveCabinetAndRecurrentTask(Cabinet cabinet, bool deleteContent)
        {
            using (var ldServiceContext = StorageContextFactory.GetStorageContext())
            {
                ldServiceContext.Cabinets.Attach(cabinet);
                // The credentials are removed with the cabinet only when both are flagged removed
                // and no other cabinet uses those credentials.
                if (cabinet.IsRemoved && (cabinet.Credentials.IsRemoved && cabinet.Credentials.Cabinets.All(c => c.Id == cabinet.Id)))
                {
                    ldServiceContext.Credentials.Remove(cabinet.Credentials);
                }

                ldServiceContext.Cabinets.Remove(cabinet);
                ldServiceContext.SaveChanges();
            }

            // The recurring job is removed only after SaveChanges succeeds. If saving throws, the
            // job stays registered and its schedule runs the deletion again.
            RemoveRecurrentTask(cabinet.Id);
            Logger.Log(cabinet.Id, LogLevel.Info, string.Format(Properties.Resource.CompletedDeleteCabinet, cabinet.Id, deleteContent));
        }

        private void RemoveRecurrentTask(string cabinetId)
        {
            ZentaNor.LDService.Common.LoggerExtensions.Log(Logger, cabinetId, LogLevel.Debug, string.Format(Properties.Resource.RemoveRecurentDeleteCabinetTask, cabinetId));
            // RemoveIfExists does not fail when no such recurring job exists, which covers the
            // early exits in Execute.
            RecurringJob.RemoveIfExists(GetRecurringJobId(cabinetId));
        }
    }
}
