/*
 * Stores multipart upload records and their part records through Entity Framework storage contexts
 * taken from the injected provider. Each public method opens a fresh context, runs its query or
 * change, saves and disposes it, so no tracked entities are shared between calls. Parts are linked
 * to their upload by UploadId, and deleting uploads also removes their parts in the same save. Ids
 * are assigned in code before inserting, so new records get a fresh Guid.
 */
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.Models;
using ZentaNor.SyncClient.Common.DAL;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Practices.EnterpriseLibrary.Common.Utility;
using EnsureThat;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
    public class DocumentUploaderStorageService : IDocumentUploaderStorageService
    {
        /// <summary>
        /// Source of a new disposable storage context for each call; the service holds no context
        /// of its own.
        /// </summary>
        private readonly INdSyncStorageProvider ndSyncStorageProvider;

        public DocumentUploaderStorageService(INdSyncStorageProvider ndSyncStorageProvider)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
        }

        public IEnumerable<UploadEntity> GetUploadEntity(Expression<Func<UploadEntity, bool>> predicate)
        {
            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // ToList runs the query before the using block disposes the context, because a
                // deferred query enumerated after disposal would fail; the predicate is an
                // expression so it can be translated into the database query.
                return storage.MultipartUploads.Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Updates the upload entity.
        /// </summary>
        /// <param name="uploadEntity">The upload entity.</param>
        /// <returns>True if upload entity is updated, otherwise false.</returns>
        /// <exception cref="System.ArgumentNullException">uploadEntity</exception>
        public bool Update(UploadEntity uploadEntity)
        {
            Ensure.Any.IsNotNull(uploadEntity, nameof(uploadEntity));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Find looks up by primary key and returns an entity tracked by this context, so
                // later property changes are picked up by SaveChanges.
                var originalEntity = storage.MultipartUploads.Find(uploadEntity.Id);

                if (originalEntity == null)
                    return false;

                // Copies the listed fields onto the tracked entity; the Id and any field not
                // listed keep their stored values.
                UpdateUploadEntityData(originalEntity, uploadEntity);

                storage.SaveChanges();
            }

            return true;
        }

        public void AddOrUpdate(UploadEntity uploadEntity)
        {
            Ensure.Any.IsNotNull(uploadEntity, nameof(uploadEntity));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // The Id is set first because AddOrUpdate matches on the key; an entity arriving
                // with Guid.Empty gets a fresh Guid and is inserted instead of matched under the
                // empty key.
                AssignEntityId(uploadEntity);

                storage.MultipartUploads.AddOrUpdate(uploadEntity);

                storage.SaveChanges();
            }
        }

        public void UpdateUploadContentInfo(Guid uploadId, string contentId, int partsCount)
        {
            Ensure.Any.IsNotDefault(uploadId, nameof(uploadId));
            Ensure.Any.IsNotNull(contentId, nameof(contentId));
            // Only a zero parts count is rejected here; negative values pass this check.
            Ensure.Any.IsNotDefault(partsCount, nameof(partsCount));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var updatedEntity = storage.MultipartUploads.Find(uploadId);

                // A missing upload is ignored without error, unlike Update, which reports it by
                // returning false.
                if (updatedEntity == null)
                    return;

                updatedEntity.ContentId = contentId;
                updatedEntity.PartsCount = partsCount;

                storage.SaveChanges();
            }
        }

        public void AddOrUpdate(PartEntity partEntity)
        {
            Ensure.Any.IsNotNull(partEntity, nameof(partEntity));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                AssignEntityId(partEntity);

                storage.MultipartUploadParts.AddOrUpdate(partEntity);

                storage.SaveChanges();
            }
        }

        public IEnumerable<PartEntity> GetUploadParts(Guid uploadId)
        {
            Ensure.Any.IsNotDefault(uploadId, nameof(uploadId));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Materialized for the same reason as the upload query, since the context is
                // disposed on return.
                return storage.MultipartUploadParts.Where(i => i.UploadId == uploadId).ToList();
            }
        }

        public void DeleteUploadParts(Guid uploadId)
        {
            Ensure.Any.IsNotDefault(uploadId, nameof(uploadId));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // The query is not run here; RemoveRange enumerates it and loads the matching
                // parts so they can be marked deleted. With no matches nothing is removed.
                var entities = storage.MultipartUploadParts.Where(i => i.UploadId == uploadId);

                storage.MultipartUploadParts.RemoveRange(entities);

                storage.SaveChanges();
            }
        }

        /// <summary>
        /// Adds the parts.
        /// </summary>
        /// <param name="uploadParts">The upload parts.</param>
        /// <exception cref="System.ArgumentNullException">uploadParts</exception>
        public void AddParts(IEnumerable<PartEntity> uploadParts)
        {
            Ensure.Any.IsNotNull(uploadParts, nameof(uploadParts));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Ids are written onto the caller's own part objects, so the caller sees the
                // assigned values after the call.
                uploadParts.ForEach(i => AssignEntityId(i));

                storage.MultipartUploadParts.AddRange(uploadParts);

                storage.SaveChanges();
            }
        }

        public void DeleteUploadsWithParts(IEnumerable<UploadEntity> uploads)
        {
            Ensure.Any.IsNotNull(uploads, nameof(uploads));

            using (var storage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                // The ids are copied into a local list so Contains can be translated into a set
                // membership test in the database query; duplicate uploads in the input do no
                // harm.
                var uploadsForRemoving = uploads.Select(upload => upload.Id)
                                                .ToList();

                var uploadsForRemove = storage.MultipartUploads.Where(i => uploadsForRemoving.Contains(i.Id));

                var partsForRemove = storage.MultipartUploadParts.Where(i => uploadsForRemoving.Contains(i.UploadId));

                // Both removals are staged before a single SaveChanges, so uploads and their parts
                // are deleted together in one save.
                storage.MultipartUploads.RemoveRange(uploadsForRemove);

                storage.MultipartUploadParts.RemoveRange(partsForRemove);

                storage.SaveChanges();
            }
        }

        private static void AssignEntityId(UploadEntity uploadEntity)
        {
            // For example, an entity with Id Guid.Empty receives Guid.NewGuid(), while one with a
            // non-empty Id keeps it unchanged.
            uploadEntity.Id = uploadEntity.Id != Guid.Empty ? uploadEntity.Id : Guid.NewGuid();
        }

        private static void AssignEntityId(PartEntity partEntity)
        {
            partEntity.Id = partEntity.Id != Guid.Empty ? partEntity.Id : Guid.NewGuid();
        }

        /// <summary>
        /// Every field copied here is overwritten even when the incoming value is null or default,
        /// so callers must send the full record, not only the changed fields.
        /// </summary>
        private static void UpdateUploadEntityData(UploadEntity originalEntity, UploadEntity updatedUploadEntity)
        {
            originalEntity.ContentSourceId = updatedUploadEntity.ContentSourceId;
            originalEntity.ContentId = updatedUploadEntity.ContentId;
            originalEntity.ChecksumAlgorithm = updatedUploadEntity.ChecksumAlgorithm;
            originalEntity.ChecksumOutputStringFormat = updatedUploadEntity.ChecksumOutputStringFormat;
            originalEntity.Checksum = updatedUploadEntity.Checksum;
            originalEntity.UserId = updatedUploadEntity.UserId;
            originalEntity.DocumentId = updatedUploadEntity.DocumentId;
            originalEntity.VersionNumber = updatedUploadEntity.VersionNumber;
            originalEntity.CreateNewVersion = updatedUploadEntity.CreateNewVersion;
            originalEntity.Status = updatedUploadEntity.Status;
            originalEntity.PartsCount = updatedUploadEntity.PartsCount;
            originalEntity.CleanupKey = updatedUploadEntity.CleanupKey;
        }
    }
}
