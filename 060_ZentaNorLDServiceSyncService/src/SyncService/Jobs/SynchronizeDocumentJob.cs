/*
 * Mirrors one remote document into local storage as a Hangfire background job. All three public
 * entry points pass through to a private Execute. It loads the cabinet and fetches the remote
 * document model, asking for extra attributes when the cabinet's filter allows it. It stops early
 * for documents that are deleted remotely or, when the duplicate check is on, not listed in this
 * cabinet. Otherwise it writes, in order: the document row and its child collections, the location
 * ancestor chains, the removal of versions that disappeared remotely, per-version metadata, and
 * attachments. Content downloads, full attachment sync and profile-attribute repair are handed off
 * as separately enqueued jobs. Child collections are diffed by position: existing rows are reused
 * in order, missing ones are created and leftovers are marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using ZentaNor.LDService.Common.Annotations;
using EnsureThat;
using Hangfire;
using Hangfire.Common;
using Hangfire.Server;
using Nancy.Extensions;
using Newtonsoft.Json;
using NDModel = ZentaNor.Rest.Contracts.Models.V2;
using ContainerType = ZentaNor.Rest.Contracts.Enums.V2.ContainerType;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Rest;
using ZentaNor.LDService.SyncService.Jobs.Helpers;
using ZentaNor.LDService.SyncService.Utils;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using NLog;
using Z.EntityFramework.Plus;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;


namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    ///     Job synchronizing document's info
    /// </summary>
    [DisableConcurrentResourceExecution("Document:{0}:{1}", 1)]
    internal sealed class SynchronizeDocumentJob : BaseServiceJob
    {
        /// <summary>
        /// Used only when files of versions that no longer exist remotely are removed from disk.
        /// </summary>
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// Yields the per-cabinet client adapter through which the remote document info is fetched.
        /// </summary>
        private readonly IOperationalDradaZosFactory clientsFactory;
        /// <summary>
        /// Combined with GetFilterForCabinet to get the cabinet's synchronization filter. That
        /// filter is fetched once per run and used for every decision.
        /// </summary>
        private readonly IServiceSettingsManager serviceSettingsManager;
        /// <summary>
        /// Answers, for a given filter, whether locations, metadata, version content, flex store
        /// data and attachments may be synchronized.
        /// </summary>
        private readonly ISynchronizationFilter synchronizationFilter;
        /// <summary>
        /// Invokes DownloadVersionContentJob and SynchronizeAttachmentsJob directly in their
        /// metadata-only modes. When that invocation throws, the job falls back to enqueueing the
        /// full job instead.
        /// </summary>
        private readonly IServiceJobFactory serviceJobFactory;

        /// <summary>
        /// Context factory, job client and logger provider go to the base class. The remaining
        /// dependencies are checked here and kept for the run.
        /// </summary>
        public SynchronizeDocumentJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IFileSystem fileSystem,
            [NotNull] IBackgroundJobClient backgroundJobClient, [NotNull] IOperationalDradaZosFactory clientsFactory,
            [NotNull] IServiceSettingsManager serviceSettingsManager, [NotNull] ISynchronizationFilter synchronizationFilter,
            [NotNull] IServiceJobFactory serviceJobFactory, [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            // Each dependency kept by this class is rejected at construction when null, so the job
            // fails early rather than midway through a sync.
            Ensure.Any.IsNotNull(fileSystem, nameof(fileSystem));
            Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));
            Ensure.Any.IsNotNull(serviceJobFactory, nameof(serviceJobFactory));
            Ensure.Any.IsNotNull(synchronizationFilter, nameof(synchronizationFilter));
            Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            this.fileSystem = fileSystem;
            this.clientsFactory = clientsFactory;
            this.serviceSettingsManager = serviceSettingsManager;
            this.synchronizationFilter = synchronizationFilter;
            this.serviceJobFactory = serviceJobFactory;
        }

        /// <summary>
        /// Runs on the separate forcesync queue. It logs a start entry under the forced display
        /// name and then runs the same flow as a normal sync. The private Execute logs its own
        /// start entry, so a forced run leaves two.
        /// </summary>
        [Queue("forcesync")]
        [DisplayNameResource(nameof(Resource.ForceDocumentSynchronizationDisplayName))]
        public void ExecuteForce(
            [NotNullOrWhiteSpace] string documentId,
            [NotNullOrWhiteSpace] string cabinetId,
            [NotNullOrWhiteSpace] string envelopeId,
            long modificationNumber,
            IJobCancellationToken cancellationToken)
        {
            Logger.Log(cabinetId, documentId, LogLevel.Debug,
                string.Format(Resource.JobStartedLogMessage, Resource.ForceDocumentSynchronizationDisplayName));
            // The private overload takes the envelope id first and the document id fourth, so the
            // arguments are reordered here.
            Execute(envelopeId, cabinetId, modificationNumber, documentId, cancellationToken);
        }

        // Backward compatibility support.
        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeDocumentDisplayName))]
        [Obsolete("Use method with Envelope Id.")]
        public void Execute(
            [NotNullOrWhiteSpace] string documentId,
            [NotNullOrWhiteSpace] string cabinetId,
            long modificationNumber,
            IJobCancellationToken cancellationToken)
        {
            // Legacy overload without an envelope id. Passing null makes the remote lookup fall
            // back to the document id.
            Execute(null, cabinetId, modificationNumber, documentId, cancellationToken);
        }


        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeDocumentDisplayName))]
        public void Execute(
            [NotNullOrWhiteSpace] string documentId,
            [NotNullOrWhiteSpace] string cabinetId,
            [NotNullOrWhiteSpace] string envelopeId,
            long modificationNumber,
            IJobCancellationToken cancellationToken)
        {
            // Unlike the legacy overload, an envelope id is mandatory here, so the document-id
            // fallback only applies to jobs queued through the obsolete signature.
            Ensure.String.IsNotNullOrWhiteSpace(envelopeId, nameof(envelopeId));
            Execute(envelopeId, cabinetId, modificationNumber, documentId, cancellationToken);
        }

        /// <summary>
        /// Core flow shared by all entry points. Every step after the cabinet load works on the
        /// fetched remote model and the filter. Cancellation is checked between the network,
        /// database and per-version steps, so a cancelled job stops before starting its next unit
        /// of work.
        /// </summary>
        private void Execute(
            [CanBeNull] string envelopeId,
            [NotNullOrWhiteSpace] string cabinetId,
            long modificationNumber,
            [NotNullOrWhiteSpace] string documentId,
            IJobCancellationToken cancellationToken)
        {
            // Negative modification numbers are rejected. Valid ones are merged with the stored
            // value through Math.Max, so a job carrying an older number never lowers what is
            // stored.
            Ensure.Comparable.IsGte(modificationNumber, 0L);
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Ensure.String.IsNotNullOrWhiteSpace(documentId, nameof(documentId));

            var jobDisplayName = string.Format(Resource.SynchronizeDocumentDisplayName, documentId);
            Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobStartedLogMessage, jobDisplayName));

            Cabinet cabinet;
            // The cabinet is loaded with its Repository in a short-lived context and used after
            // that context is disposed. UpdateDocumentMetadata attaches it to a new context.
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                cabinet = dbContext.GetCabinet(cabinetId, c => c.Repository);
            }

            // When the base-class check refuses the cabinet or document, the job returns without
            // contacting the remote service or writing anything.
            if (!CanPerformSyncActionsWith(cabinet, cabinetId, documentId))
                return;

            cancellationToken.ThrowIfCancellationRequested();
            var clientAdapter = clientsFactory.GetOperationalDradaZoForCabinet(cabinet);

            cancellationToken.ThrowIfCancellationRequested();

            // Always requested. Locations supplies the cabinet list used by the duplicate check,
            // and Sync supplies DocModNum for logging and SyncMod.
            var optionalAttributes = OptionalAttributes.EmailAttributes
                | OptionalAttributes.IncludeAcls
                | OptionalAttributes.DeletedStatus
                | OptionalAttributes.StandardAttributes
                | OptionalAttributes.StatusAttributes
                | OptionalAttributes.Versions
                | OptionalAttributes.DispNames
                | OptionalAttributes.DocAttachments
                | OptionalAttributes.CustomAttributes
                | OptionalAttributes.Sync
                | OptionalAttributes.Locations
                | OptionalAttributes.UseLongName;

            var filter = GetFilterForCabinet(cabinetId, serviceSettingsManager);
            // Containers and their ancestors are requested only when location sync is enabled,
            // because StoreDocumentLocationsAncestors is called under the same condition and reads
            // them.
            if (synchronizationFilter.ShouldSynchronizeLocations(filter))
                optionalAttributes |= OptionalAttributes.Containers | OptionalAttributes.ContainersAncestors;

            // The envelope id is preferred for the lookup when known. The response is unwrapped by
            // ToResultOrExceptionWithLog, which is given the logger and the
            // UnableToGetDocumentInfo message.
            var ndDocument = clientAdapter.GetDocumentInfo(envelopeId ?? documentId, optionalAttributes, cancellationToken.ShutdownToken)
                .ToResultOrExceptionWithLog(Logger, cabinetId, documentId, Resource.UnableToGetDocumentInfo);

            // With the environment flag set, local rows for this document in cabinets the remote
            // side no longer lists get delete jobs. Example: remote lists cabinets A and B and
            // this job runs for C. C's local row gets a delete job, and the run then stops here.
            if (EnvironmentHelper.CheckAndDeleteDuplicates)
            {
                var cabinetsList = ndDocument.Locations.Cabinets.Select(c => c.Guid).ToList();
                CheckForDuplicates(documentId, cabinetsList);
                if (!cabinetsList.Contains(cabinetId))
                {
                    Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.DocumentSynchronizationSkipNotExisted, ndDocument.Sync?.DocModNum));
                    return;
                }
            }

            // A missing Status counts as not deleted. A remotely deleted document is only logged
            // and skipped; its local row is not touched by this job.
            if (ndDocument.Status?.Deleted ?? false)
            {
                Logger.Log(cabinetId, documentId, LogLevel.Debug,
                    string.Format(Resource.DocumentSynchronizationSkipDeleted, ndDocument.Sync?.DocModNum));
                return;
            }

            // The version list built here is later modified in place (name and description may be
            // nulled), so it is not a faithful copy of the remote data.
            var ndVersions = GetNdVersionInformationList(ndDocument);

            cancellationToken.ThrowIfCancellationRequested();

            // This flag gates the document name, email profile, custom attributes, locations and
            // the full attachment job. When false, those are cleared or left out.
            var storeCustomProfileAttributes = synchronizationFilter.CanStoreMetadata(filter, ndVersions);

            // Writes the document and its child collections in one save and returns the entity
            // whose Id keys the version queries below.
            var document = UpdateDocumentMetadata(documentId, cabinet, ndDocument, modificationNumber, storeCustomProfileAttributes);
            // Runs after the document save, in its own context, so location rows inserted by
            // StoreDocumentLocations already exist when their ancestor chains are set.
            if (synchronizationFilter.ShouldSynchronizeLocations(filter))
                StoreDocumentLocationsAncestors(ndDocument.Locations, document);

            cancellationToken.ThrowIfCancellationRequested();

            // Versions absent remotely are deleted before the existing-version list is read, so
            // removed numbers are not mistaken for versions still stored. The count only feeds the
            // final log.
            var deletedVersionsCount = DeleteRemovedVersions(document, ndVersions, cancellationToken);

            List<int> existingVersionNumbers;
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                existingVersionNumbers = dbContext.DocumentVersions.Where(v => v.Id == document.Id)
                    .Select(v => v.VersionNumber)
                    .ToList();
            }

            var enqueuedVersionsCount = 0;
            // Each remote version takes one of two routes. If content download is allowed, a
            // download job is enqueued. Otherwise only metadata is stored, with an enqueued job as
            // the fallback when that fails.
            foreach (var ndVersion in ndVersions)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (synchronizationFilter.CanDownloadContent(filter, ndVersion))
                {
                    // A version row is created first only when none exists yet, with no enqueue
                    // fallback because a download job is enqueued right after anyway. Existing
                    // versions are re-enqueued for download on every run.
                    if (!existingVersionNumbers.Contains(ndVersion.Number))
                        StoreOrUpdateVersionMetadata(document, ndVersion, false, cancellationToken);

                    EnqueueDownloadVersionContentJob(documentId, ndVersion.Number, cabinetId, ndVersion.VersionLabel);
                    enqueuedVersionsCount++;
                    continue;
                }

                // When the version's flex store location is not permitted, name and description
                // are blanked before storage so they are not cached locally.
                if (!synchronizationFilter.CanSyncFromFlexStoreLocation(filter, ndVersion.FlexStoreId))
                {
                    ndVersion.VersionName = null;
                    ndVersion.Description = null;
                }

                // With the fallback enabled, StoreOrUpdateVersionMetadata returns true only when
                // the direct update threw and a download job was enqueued instead. The counter
                // therefore counts fallback jobs, and a successful direct update takes the logging
                // branch.
                if (StoreOrUpdateVersionMetadata(document, ndVersion, true, cancellationToken))
                    enqueuedVersionsCount++;
                else
                    Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.CanceledDownloadContentForVersion, ndVersion.VersionLabel));
            }

            // The full attachment job is enqueued only when metadata may be stored, the filter
            // allows attachments and the remote side has attachments. Otherwise, if either side
            // has any, a metadata-only pass runs with the remote list. A null list becomes empty
            // there.
            if (storeCustomProfileAttributes && synchronizationFilter.ShouldSynchronizeAttachments(filter)
                && (ndDocument.DocumentAttachments.Attachments?.Any() ?? false))
            {
                EnqueueJob<SynchronizeAttachmentsJob>(job => job.Execute(documentId, cabinetId, JobCancellationToken.Null));
            }
            else if ((document.Attachments?.Any() ?? false) || (ndDocument.DocumentAttachments.Attachments?.Any() ?? false))
            {
                StoreOrUpdateAttachmentsMetadata(document, ndDocument.DocumentAttachments.Attachments, cancellationToken);
            }

            // The total reported is the remote version count, not the number processed here.
            Logger.Log(cabinetId, documentId, LogLevel.Info, GetSynchronizationFinishedMessage(ndDocument.Versions.Count, deletedVersionsCount, enqueuedVersionsCount));
        }

        /// <summary>
        /// Creates new or update existing version record. It may be the new version entry without the content downloaded to allow the service to cache other important data, such as version name
        /// </summary>
        /// <param name="document">The document entity</param>
        /// <param name="ndVersion">The document version model</param>
        /// <param name="enqueueJobOnException">Whether a separate download job is enqueued when the update fails</param>
        /// <param name="cancellationToken">The job cancellation token</param>
        private bool StoreOrUpdateVersionMetadata(Document document, NdVersionInformation ndVersion, bool enqueueJobOnException, IJobCancellationToken cancellationToken)
        {
            // Returns false on a successful direct update and when a failure is only logged. It
            // returns true only when a failure led to an enqueued download job.
            try
            {
                serviceJobFactory.Run<DownloadVersionContentJob>(job => job.UpdateMetadataOnly(document.DocumentId, ndVersion.Number, document.CabinetId, document, ndVersion, cancellationToken));
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the whole job stops instead of treating it as a
                // failed update and enqueueing a fallback.
                throw;
            }
            catch (Exception e)
            {
                // Without the fallback, a failure is only logged at Trace level and the version
                // stays unstored until a later sync reaches it.
                if (enqueueJobOnException)
                {
                    var jobId = EnqueueDownloadVersionContentJob(document.DocumentId, ndVersion.Number, document.CabinetId, ndVersion.VersionLabel);
                    Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, e, "Unable to update version " + ndVersion.VersionLabel + " metadata. Separate job " + jobId + " is enqueued.");
                    return true;
                }

                Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, e, "Unable to store version " + ndVersion.VersionLabel + " metadata which is not in the database.");
            }

            return false;
        }

        /// <summary>
        /// Tries a metadata-only attachment sync through a direct SynchronizeAttachmentsJob call.
        /// On any failure other than cancellation it always enqueues the full attachment job, since
        /// there is no flag to suppress the fallback.
        /// </summary>
        private void StoreOrUpdateAttachmentsMetadata(
            Document document,
            IList<NDModel.DocumentAttachment> documentAttachments,
            IJobCancellationToken cancellationToken)
        {
            try
            {
                // A null remote list is passed as empty rather than null.
                serviceJobFactory.Run<SynchronizeAttachmentsJob>(job => job.SynchronizeMetadataOnly(document.DocumentId, document.CabinetId, document, documentAttachments ?? new List<NDModel.DocumentAttachment>(), cancellationToken));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                var jobId = EnqueueJob<SynchronizeAttachmentsJob>(job =>
                    job.Execute(document.DocumentId, document.CabinetId, JobCancellationToken.Null));
                Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Trace, e, "Unable to update " + document.DocumentId + " attachments metadata. Separate job " + jobId + " is enqueued.");
            }
        }

        /// <summary>
        /// Builds the display name from the document id and version label, then enqueues the
        /// download. The returned job id is used only in log messages.
        /// </summary>
        private string EnqueueDownloadVersionContentJob(string documentId, int versionNumber, string cabinetId, string versionLabel)
        {
            var jobDisplayName = string.Format(Resource.DownloadVersionContentDocumentIdVersion, nameof(DownloadVersionContentJob),
                documentId,
                versionLabel);

            return EnqueueJob<DownloadVersionContentJob>(jobDisplayName, job => job.Execute(documentId, versionNumber, cabinetId, versionLabel, JobCancellationToken.Null));
        }

        /// <summary>
        /// Each local row with this document id whose cabinet is missing from the remote cabinet
        /// list gets a DeleteDocumentJob carrying its stored modification number. No row is removed
        /// here; the rows are only read while the jobs are enqueued.
        /// </summary>
        private void CheckForDuplicates(string documentId, ICollection<string> cabinetsList)
        {
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                var documents = dbContext.Documents.Where(d => d.DocumentId == documentId);

                foreach (var document in documents)
                {

                    if (!cabinetsList.Contains(document.CabinetId))
                    {
                        var jobId = EnqueueJob<DeleteDocumentJob>(job => job.Execute(document.DocumentId, document.CabinetId, document.ModificationNumber, false, JobCancellationToken.Null));
                        Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Info, $"Document does not exists in cabinet. Delete document job {jobId} is enqueued.");
                    }
                }
            }
        }

        /// <summary>
        /// Uses one context for the document and all its child collections and saves them together.
        /// When a custom attribute had no known definition, it then enqueues a cabinet
        /// profile-attribute sync. That job is enqueued only after the context is disposed.
        /// </summary>
        private Document UpdateDocumentMetadata(
            string documentId,
            Cabinet cabinet,
            NDModel.DocumentModel ndDocumentModel,
            long modificationNumber,
            bool storeCustomProfileAttributes)
        {
            bool attributeMappingChanged;
            Document document;
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                // Due to the dbContext.Cabinets.Attach(cabinet) line, which may be required for eager loading of the cabinet.Repository->ProfileAttributeDefinitions
                // ID of the cabinet entity must equals to ID of the existing in DB cabinet entity.
                dbContext.Cabinets.Attach(cabinet);

                // SingleOrDefault here takes the document id and cabinet id. Every child
                // collection is eager-loaded because the Store helpers below diff against them.
                document = dbContext.Documents
                    .Include(d => d.EmailProfile)
                    .Include(d => d.Acl)
                    .Include(d => d.CustomProfileAttributes.Select(a => a.Definition))
                    .Include(d => d.DocumentDocumentLocations)
                    .Include(d => d.Links)
                    .Include(d => d.Attachments)
                    .SingleOrDefault(documentId, cabinet.Id);
                // A new document takes its DocumentId from the remote DocId and starts with empty
                // collections, so the helpers can add to them without null checks.
                if (document == null)
                {
                    document = new Document
                    {
                        DocumentId = ndDocumentModel.DocId,
                        Cabinet = cabinet,
                        CustomProfileAttributes = new List<CustomProfileAttribute>(),
                        Acl = new List<DocumentAcl>(),
                        Versions = new List<DocumentVersion>(),
                        Attachments = new List<DocumentAttachment>(),
                        DocumentDocumentLocations = new List<DocumentDocumentLocation>(),
                        Links = new List<DocumentLink>()
                    };
                    dbContext.Documents.Add(document);
                }

                // Scalar fields are set before child collections, and nothing is written until the
                // single SaveChanges below.
                StoreDocumentMetadata(document, ndDocumentModel, modificationNumber, storeCustomProfileAttributes);
                StoreDocumentMiscellaneous(document, ndDocumentModel.Status);
                // Passing null when metadata is not allowed makes each helper treat the input as
                // empty. The email profile is detached, custom attributes are deleted, and
                // location links are removed.
                StoreEmailProfileAttribute(dbContext, document, storeCustomProfileAttributes ? ndDocumentModel.Email : null);
                StoreDocumentAcl(dbContext, document, ndDocumentModel.Permissions?.Acl);
                attributeMappingChanged = StoreDocumentCustomAttributes(dbContext, document, storeCustomProfileAttributes ? ndDocumentModel.CustomAttributes : null);
                // Containers are deduplicated by Id, then each is wrapped in a new join entry with
                // a freshly built location. StoreDocumentLocations swaps that location for an
                // existing row when one is found.
                StoreDocumentLocations(dbContext, document, storeCustomProfileAttributes ? ndDocumentModel.Locations?.Containers?.DistinctBy(c => c.Id).Select(c => new DocumentDocumentLocation { Document = document, DocumentLocation = GetDocumentLocation(c, cabinet.Id) }).ToList() : null);
                // Links are stored whatever the metadata flag says.
                StoreDocumentLinks(dbContext, document, ndDocumentModel.Attributes.LinkedDocuments);

                dbContext.SaveChanges();
            }

            if (attributeMappingChanged)
            {
                Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Debug, Resource.UnableToMatchProfileAttribute);

                var jobDisplayName = string.Format(Resource.SynchronizeCabinetProfileAttributeCabinet, nameof(SynchronizeCabinetProfileAttributesJob), cabinet.Id);
                EnqueueJob<SynchronizeCabinetProfileAttributesJob>(jobDisplayName, job => job.Execute(cabinet.Id, JobCancellationToken.Null));
            }

            return document;
        }

        /// <summary>
        /// Overwrites the document's scalar fields from the remote model on every run and stamps
        /// UpdatedUtc with the current UTC time.
        /// </summary>
        private static void StoreDocumentMetadata(
            Document document,
            NDModel.DocumentModel ndDocumentModel,
            long modificationNumber,
            bool storeCustomProfileAttributes)
        {
            var contentAttributes = ndDocumentModel.Attributes;

            document.EnvelopeId = ndDocumentModel.EnvId;
            // Keeps the highest number seen. Example: stored 12, job carries 10, so the field
            // stays 12.
            document.ModificationNumber = Math.Max(document.ModificationNumber, modificationNumber);
            // Falls back to 0 when the response carries no Sync block.
            document.SyncMod = ndDocumentModel.Sync?.DocModNum ?? 0;
            // The name is cleared to null when metadata storage is not allowed, even if a previous
            // run stored one.
            document.Name = storeCustomProfileAttributes ?  contentAttributes.Name : null;
            document.Extension = contentAttributes.Ext;
            // Counts all remote versions, regardless of which ones the filter lets through for
            // download.
            document.VersionsCount = ndDocumentModel.Versions.Count;
            document.OfficialVersion = ndDocumentModel.Versions.Official;
            document.Size = contentAttributes.Size;
            document.CreatedByGuid = contentAttributes.CreatedByGuid;
            document.CreatedBy = contentAttributes.CreatedBy;
            document.CreatedUtc = contentAttributes.Created;
            document.ModifiedByGuid = contentAttributes.ModifiedByGuid;
            document.ModifiedBy = contentAttributes.ModifiedBy;
            document.ModifiedUtc = contentAttributes.Modified;
            document.UpdatedUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// A null status clears Miscellaneous. Otherwise the existing record is reused or created,
        /// and all flags are overwritten.
        /// </summary>
        private static void StoreDocumentMiscellaneous(Document document, NDModel.StatusAttributes misc)
        {
            if (misc == null)
            {
                document.Miscellaneous = null;
                return;
            }

            if (document.Miscellaneous == null)
                document.Miscellaneous = new DocumentMiscellaneous();

            document.Miscellaneous.IsApproved = misc.Approved;
            document.Miscellaneous.IsArchived = misc.Archived;
            document.Miscellaneous.IsDeleted = misc.Deleted;
            document.Miscellaneous.IsExternal = misc.External;
            document.Miscellaneous.IsSigned = misc.Signed;
            document.Miscellaneous.UpdatedUtc = DateTime.UtcNow;
        }

        private static void StoreEmailProfileAttribute(
            LdServiceStorageDbContext dbContext,
            Document document,
            NDModel.EmailInformation emailAttributes)
        {
            // IsEmpty also returns true for a null argument, which is how the metadata flag clears
            // the profile.
            if (IsEmpty(emailAttributes))
            {
                document.EmailProfile = null;
                return;
            }

            // A new profile starts with an empty attachment list so the positional diff below can
            // add to it.
            if (document.EmailProfile == null)
            {
                document.EmailProfile = new EmailProfileAttribute
                {
                    Attachments = new List<EmailProfileAttachment>()
                };
            }

            document.EmailProfile.Subject = emailAttributes.Subject;
            document.EmailProfile.From = emailAttributes.From;
            document.EmailProfile.To = emailAttributes.To;
            document.EmailProfile.Cc = emailAttributes.CC;
            document.EmailProfile.EmailId = emailAttributes.MessageId;
            document.EmailProfile.UpdatedUtc = DateTime.UtcNow;

            StoreEmailProfileAttachments(dbContext, document.EmailProfile, emailAttributes.Attachments);
        }

        /// <summary>
        /// Empty means every listed field is null. EmId, ConversationId and EmlConversationId are
        /// not stored, yet any of them being set still makes the profile count as non-empty.
        /// </summary>
        private static bool IsEmpty(NDModel.EmailInformation emailAttributes)
        {
            return emailAttributes?.MessageId == null && emailAttributes?.EmId == null && emailAttributes?.Subject == null && emailAttributes?.From == null && emailAttributes?.To == null && emailAttributes?.CC == null && emailAttributes?.ConversationId == null && emailAttributes?.EmlConversationId == null && emailAttributes?.Attachments == null;
        }

        /// <summary>
        /// Reuses existing attachment rows in order. The stack is built from the reversed list so
        /// Pop yields the original order. Example: stored [x, y, z] and two remote attachments; x
        /// and y are updated and z is marked deleted.
        /// </summary>
        private static void StoreEmailProfileAttachments(
            LdServiceStorageDbContext dbContext,
            EmailProfileAttribute emailProfileAttribute,
            IList<NDModel.EmailAttachment> attachments)
        {
            if (attachments == null)
                attachments = new List<NDModel.EmailAttachment>();

            var dbAttachments = new Stack<EmailProfileAttachment>(emailProfileAttribute.Attachments.Reverse());
            foreach (var ndAttachment in attachments)
            {
                EmailProfileAttachment dbAttachment;
                if (dbAttachments.Any())
                {
                    dbAttachment = dbAttachments.Pop();
                }
                else
                {
                    dbAttachment = new EmailProfileAttachment();
                    emailProfileAttribute.Attachments.Add(dbAttachment);
                }

                dbAttachment.Name = ndAttachment.Name;
                dbAttachment.UpdatedUtc = DateTime.UtcNow;
            }

            // Whatever was not popped has no remote counterpart and is marked deleted through the
            // context.
            dbAttachments.ToList().ForEach(dbContext.SetDeletedState);
        }

        /// <summary>
        /// Uses the same positional diff as email attachments. Example: three stored entries and
        /// one remote permission; the first entry is overwritten and the other two are marked
        /// deleted.
        /// </summary>
        private static void StoreDocumentAcl(
            LdServiceStorageDbContext dbContext,
            Document document,
            IList<NDModel.Permission> documentAcl)
        {
            // A null ACL is treated as empty, so every stored ACL entry is marked deleted.
            if (documentAcl == null)
                documentAcl = Array.Empty<NDModel.Permission>();

            var dbAcl = new Stack<DocumentAcl>(document.Acl.Reverse());
            foreach (var ndAccessLevel in documentAcl)
            {
                DocumentAcl acl;
                if (dbAcl.Any())
                {
                    acl = dbAcl.Pop();
                }
                else
                {
                    acl = new DocumentAcl();
                    document.Acl.Add(acl);
                }
                acl.Principal = ndAccessLevel.Principal;
                acl.CabinetDefault = ndAccessLevel.Default;
                acl.View = ndAccessLevel.View;
                acl.Edit = ndAccessLevel.Edit;
                acl.Share = ndAccessLevel.Share;
                acl.Administer = ndAccessLevel.Administer;
                acl.NoAccess = ndAccessLevel.None;
                acl.UpdatedUtc = DateTime.UtcNow;
            }

            dbAcl.ToList().ForEach(dbContext.SetDeletedState);
        }

        /// <summary>
        /// First deletes stored attributes whose definition id matches no remote id, after the 1000
        /// offset is reduced. Then it syncs values per attribute. Returns true when any remote
        /// attribute had no definition in the cabinet's repository.
        /// </summary>
        private bool StoreDocumentCustomAttributes(LdServiceStorageDbContext dbContext, Document document, IList<NDModel.CustomAttribute> documentAttributesToSync)
        {
            if (documentAttributesToSync == null)
                documentAttributesToSync = new List<NDModel.CustomAttribute>();

            // Remove extra
            document.CustomProfileAttributes
                .Where(dbAttr => documentAttributesToSync.All(attr => dbAttr.Definition.AttributeId != (attr.Id > 1000 ? attr.Id - 1000 : attr.Id)))
                .ToList()
                .ForEach(dbContext.SetDeletedState);

            // Sync
            var extraCustomProfileAttributes = new List<CustomProfileAttribute>();
            var attributeMappingChanged = false;
            foreach (var ndAttribute in documentAttributesToSync)
            {
                // Older versions may return a custom attribute ID in 1000+ format.
                if (ndAttribute.Id > 1000)
                {
                    // The id is rewritten on the remote model itself, so the lookups and stub
                    // below use the reduced value. For example, 1005 becomes 5, while exactly 1000
                    // is left unchanged.
                    ndAttribute.Id -= 1000;
                }

                // Stored rows for this attribute, in their original order, ready to be popped and
                // reused.
                var dbAttributes = new Stack<CustomProfileAttribute>(document.CustomProfileAttributes.Where(c => c.Definition.AttributeId == ndAttribute.Id).Reverse());

                // The definition comes from an existing row when there is one, otherwise from the
                // repository. SingleOrDefault throws if two repository definitions share the id.
                var profileAttributeDefinition = dbAttributes.Any() 
                    ? dbAttributes.Peek().Definition 
                    : document.Cabinet.Repository.ProfileAttributeDefinitions.SingleOrDefault(d => d.AttributeId == ndAttribute.Id);
                // An unknown id gets a stub definition from the base class and sets the flag that
                // triggers the cabinet profile-attribute job.
                if (profileAttributeDefinition == null)
                {
                    attributeMappingChanged = true;
                    profileAttributeDefinition = this.GetProfileAttributeDefinitionStub(document.Cabinet.RepositoryId, ndAttribute.Id);
                }

                // One row per value, with Order set to the value's index. Example: values [a, b]
                // and three stored rows; two rows are reused with Order 0 and 1, and the third is
                // marked deleted.
                for (short i = 0; i < ndAttribute.Value.Count; i++)
                {
                    CustomProfileAttribute dbAttribute;
                    if (dbAttributes.Any())
                    {
                        dbAttribute = dbAttributes.Pop();
                    }
                    else
                    {
                        dbAttribute = new CustomProfileAttribute { Definition = profileAttributeDefinition };
                        // New rows are kept aside and added after the loop, so a later remote
                        // attribute with the same id does not pick them up as existing rows.
                        extraCustomProfileAttributes.Add(dbAttribute);
                    }
                    dbAttribute.Value = ndAttribute.Value[i];
                    dbAttribute.Order = i;
                    dbAttribute.UpdatedUtc = DateTime.UtcNow;
                }

                dbAttributes.ToList().ForEach(dbContext.SetDeletedState);
            }

            extraCustomProfileAttributes.ForEach(document.CustomProfileAttributes.Add);

            return attributeMappingChanged;
        }

        /// <summary>
        /// Diffs the document's location join entries by location envelope id. It first removes
        /// entries absent from the input from the collection, then adds or refreshes the rest.
        /// Removal here uses the collection rather than SetDeletedState.
        /// </summary>
        private void StoreDocumentLocations(
            LdServiceStorageDbContext dbContext,
            Document document,
            IReadOnlyCollection<DocumentDocumentLocation> documentDocumentLocations)
        {
            // A null input is treated as empty, which removes every join entry.
            if (documentDocumentLocations == null)
                documentDocumentLocations = Array.Empty<DocumentDocumentLocation>();

            // Remove extra
            document.DocumentDocumentLocations
                .Where(dbEntry => documentDocumentLocations.All(location => dbEntry.DocumentLocation_EnvelopeId != location.DocumentLocation.EnvelopeId))
                .ToList()
                .ForEach(entry => document.DocumentDocumentLocations.Remove(entry));

            // Sync
            foreach (var newLocationEntry in documentDocumentLocations)
            {
                var newLocation = newLocationEntry.DocumentLocation;
                // An existing join entry for the same location is updated in place rather than
                // duplicated.
                var dbDocumentLocation = document.DocumentDocumentLocations.FirstOrDefault(l => l.DocumentLocation_EnvelopeId == newLocation.EnvelopeId);
                if (dbDocumentLocation == null)
                {
                    // Reuses a location row that already exists, tracked or in the database,
                    // instead of inserting the freshly built one with the same key.
                    var existedDocumentLocation = dbContext.DocumentLocations.Find(newLocation.EnvelopeId);
                    if (existedDocumentLocation != null)
                    {
                        // A location owned by another cabinet is logged as an error and not linked
                        // to this document.
                        if (existedDocumentLocation.CabinetId != document.CabinetId)
                        {
                            this.Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Error, string.Format(Resource.DocumentLocationWrongCabinetError, existedDocumentLocation.EnvelopeId, existedDocumentLocation.CabinetId, document.CabinetId));
                            continue;
                        }

                        newLocationEntry.DocumentLocation = existedDocumentLocation;
                    }

                    // When no stored location was found, the freshly built one is added along with
                    // the join entry and inserted on save.
                    dbDocumentLocation = newLocationEntry;
                    document.DocumentDocumentLocations.Add(dbDocumentLocation);
                }

                // A changed type is only logged; the stored type is not overwritten.
                if (dbDocumentLocation.DocumentLocation.Type != newLocation.Type)
                {
                    this.Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Error, string.Format(Resource.DocumentLocationTypeHasChangedError, dbDocumentLocation.DocumentLocation.EnvelopeId, dbDocumentLocation.DocumentLocation.Type, newLocation.Type));
                }

                // AncestorId is not set here; it is filled when the location ancestors are stored.
                dbDocumentLocation.DocumentLocation.Name = newLocation.Name;
                dbDocumentLocation.DocumentLocation.UpdatedUtc = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Rebuilds parent links for every container of the document in its own context. Each
        /// container's ancestors are walked in the order returned, ending with the container
        /// itself, and each location's AncestorId is set to the previous element. Example:
        /// ancestors [W, F1] and container F2 give W with no ancestor, F1 under W, and F2 under F1.
        /// </summary>
        private void StoreDocumentLocationsAncestors(
            NDModel.LocationsModel locationsModel,
            Document document)
        {
            // When the response carries no containers, only a warning is logged.
            if (locationsModel?.Containers == null)
            {
                Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Warn, Resource.DocumentLocationsModelIsNotSet);
                return;
            }

            // Collects the ids of every container and every ancestor, so the existing rows can be
            // loaded in a single query.
            var locationIds = locationsModel.Containers
                .Where(c => c.Ancestors != null && c.Ancestors.Any())
                .SelectMany(c => c.Ancestors)
                .Concat(locationsModel.Containers)
                .Select(a => a.Id);
            
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                var locations = dbContext.DocumentLocations
                    .Where(l => locationIds.Contains(l.EnvelopeId))
                    .ToList();

                foreach (var container in locationsModel.Containers)
                {
                    // A container with no ancestors forms a chain of itself alone.
                    var allContainers = container.Ancestors?.Concat(new List<NDModel.BasicContainerInformation> { container }) ?? new List<NDModel.BasicContainerInformation> { container };
                    DocumentLocation parent = null;
                    foreach (var ancestor in allContainers)
                    {
                        // Rows created for earlier chains are added to this list too, so an
                        // ancestor shared by several containers is created once.
                        var location = locations.FirstOrDefault(l => l.EnvelopeId == ancestor.Id);
                        if (location == null)
                        {
                            location = GetDocumentLocation(ancestor, document.CabinetId);
                            dbContext.DocumentLocations.Add(location);
                            locations.Add(location);
                        }
                        else if (location.Type != GetDocumentLocationType(ancestor.Type))
                        {
                            // As with direct locations, a type change is logged but not applied.
                            this.Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Error, string.Format(Resource.DocumentLocationTypeHasChangedError, location.EnvelopeId, location.Type, GetDocumentLocationType(ancestor.Type)));
                        }

                        location.Name = ancestor.Name;
                        // The first element of each chain gets no ancestor. A location appearing
                        // in several chains keeps the ancestor from the last chain processed.
                        location.AncestorId = parent?.EnvelopeId;
                        parent = location;
                    }
                }

                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Blank entries are dropped and the rest trimmed, then existing link rows are reused in
        /// order and leftovers marked deleted. Example: ["  A ", "", "B"] yields links "A" and "B".
        /// </summary>
        private static void StoreDocumentLinks(
            LdServiceStorageDbContext dbContext,
            Document document,
            IEnumerable<string> links)
        {
            if (links == null)
                links = Array.Empty<string>();

            links = links.Where(link => !string.IsNullOrWhiteSpace(link)).Select(link => link.Trim());
            var documentLinks = new Stack<DocumentLink>(document.Links.Reverse());
            foreach (var link in links)
            {
                DocumentLink documentLink;
                if (documentLinks.Any())
                {
                    documentLink = documentLinks.Pop();
                }
                else
                {
                    documentLink = new DocumentLink();
                    document.Links.Add(documentLink);
                }
                documentLink.LinkedDocumentId = link;
                documentLink.UpdatedUtc = DateTime.UtcNow;
            }

            documentLinks.ToList().ForEach(dbContext.SetDeletedState);
        }

        /// <summary>
        /// Finds local versions whose numbers the remote list no longer contains. It deletes their
        /// files first, then the rows, and returns how many were removed.
        /// </summary>
        private int DeleteRemovedVersions(Document document, IEnumerable<NdVersionInformation> versions, IJobCancellationToken cancellationToken)
        {
            // Materialized to an array so Contains can be translated into the database query.
            var existingVersionNumbers = versions.Select(version => version.Number).ToArray();
            var dbVersions = new List<Entry>();
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                dbVersions = dbContext.DocumentVersions
                    .Where(version => version.Id == document.Id && !existingVersionNumbers.Contains(version.VersionNumber))
                    .Select(v => new Entry
                    {
                        VersionNumber = v.VersionNumber,
                        FilePath = v.FilePath
                    })
                    .ToList();
            }

            // With nothing to remove, the second context and the batch delete are skipped.
            if (!dbVersions.Any())
                return 0;

            foreach (var dbVersion in dbVersions)
            {
                // Rows are deleted only after every file has been handled. A cancellation midway
                // leaves all rows in place.
                cancellationToken.ThrowIfCancellationRequested();
                DeleteFileSafe(dbVersion.FilePath, document, fileSystem);
            }

            var versionNumbersToDelete = dbVersions.Select(v => v.VersionNumber).ToList();
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                // This batch Delete from Z.EntityFramework.Plus runs directly in the database
                // without loading the entities or calling SaveChanges.
                dbContext.DocumentVersions
                    .Where(v => v.Id == document.Id && versionNumbersToDelete.Contains(v.VersionNumber))
                    .Delete();
            }

            return dbVersions.Count;
        }

        /// <summary>
        /// Builds the finish message by appending optional parts. Example: 5 versions, 1 deleted
        /// and 0 enqueued produce the finished text plus only the deleted-versions part.
        /// </summary>
        private static string GetSynchronizationFinishedMessage(
            int allVersionsCount,
            int deletedVersionsCount,
            int enqueuedVersionsCount)
        {
            var log = string.Format(Resource.DocumentSynchronizationFinished, allVersionsCount);
            if (deletedVersionsCount > 0)
                log += string.Format(Resource.DocumentSynchronizationDeletedVersions, deletedVersionsCount);
            if (enqueuedVersionsCount > 0)
                log += string.Format(Resource.DocumentSynchronizationEnqueuedVersions, enqueuedVersionsCount);
            return log;
        }

        /// <summary>
        /// Copies each remote version into the flat shape the filter and the version jobs work
        /// with.
        /// </summary>
        private List<NdVersionInformation> GetNdVersionInformationList(NDModel.DocumentModel documentModel)
        {
            return documentModel.Versions.Versions.Select(v =>
                new NdVersionInformation
                {
                    VersionName = v.Name,
                    VersionLabel = v.Label,
                    Description = v.Description,
                    Number = v.Number,
                    Extension = v.Ext,
                    IsOfficial = v.Official,
                    IsLocked = v.Locked,
                    FlexStoreId = v.FlexStoreId,
                    CreatedFrom = v.Source,
                    Created = v.Created,
                    CreatedBy = v.CreatedBy,
                    CreatedByGuid = v.CreatedByGuid,
                    Modified = v.Modified,
                    ModifiedBy = v.ModifiedBy,
                    ModifiedByGuid = v.ModifiedByGuid
                }).ToList();
        }

        /// <summary>
        /// Maps the remote container type to the local location type. Any other value throws, which
        /// ends the location handling with an exception.
        /// </summary>
        private DocumentLocationType GetDocumentLocationType(ContainerType containerType)
        {
            switch (containerType)
            {
                case ContainerType.Folder:
                    return DocumentLocationType.Folder;
                case ContainerType.Workspace:
                    return DocumentLocationType.Workspace;
                case ContainerType.ShareSpace:
                    return DocumentLocationType.ShareSpace;
                case ContainerType.CollaborationSpace:
                    return DocumentLocationType.CollaborationSpace;
                default:
                    throw new ArgumentOutOfRangeException(nameof(containerType), containerType, null);
            }
        }

        /// <summary>
        /// Builds a new, untracked location owned by the given cabinet. Callers decide whether to
        /// add it or replace it with an existing row.
        /// </summary>
        private DocumentLocation GetDocumentLocation(NDModel.BasicContainerInformation containerInfo, string cabinetId)
        {
            return new DocumentLocation
            {
                EnvelopeId = containerInfo.Id,
                CabinetId = cabinetId,
                Name = containerInfo.Name,
                Type = GetDocumentLocationType(containerInfo.Type)
            };
        }

        /// <summary>
        /// Projection that loads only the number and file path of versions to be removed.
        /// </summary>
        private class Entry
        {
            public int VersionNumber { get; set; }
            public string FilePath { get; set; }
        }
    }
}
