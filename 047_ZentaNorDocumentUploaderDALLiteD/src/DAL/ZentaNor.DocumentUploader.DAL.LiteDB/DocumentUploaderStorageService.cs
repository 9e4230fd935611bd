/*
 * Carries out reads and writes on upload and part records, opening a fresh data context from the
 * factory in each method and disposing it when the method returns. Uploads and parts live in
 * separate collections linked by the part's UploadId, so removing uploads also removes the parts
 * whose UploadId matches their Id. No context or other state is kept between calls; each method
 * stands alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.DocumentUploader.DAL.LiteDB
{
    public class DocumentUploaderStorageService : IDocumentUploaderStorageService
    {
        readonly IDocumentUploaderDataContextFactory dataContextFactory;

        public DocumentUploaderStorageService(IDocumentUploaderDataContextFactory dataContextFactory)
        {

            this.dataContextFactory = dataContextFactory;
        }

        public IEnumerable<UploadEntity> GetUploadEntity(Expression<Func<UploadEntity, bool>> predicate)
        {
            using var context = dataContextFactory.GetDataContext();

            // Passing Int32.MaxValue as the limit lets the query return every matching upload
            // instead of a capped count.
            return context.Uploads.Find(predicate, limit: Int32.MaxValue);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="uploadEntity"></param>
        /// <returns>True if the upload existed and was updated, false otherwise</returns>
        public bool Update(UploadEntity uploadEntity)
        {
            using var context = dataContextFactory.GetDataContext();
            return context.Uploads.Update(uploadEntity);
        }

        public void AddOrUpdate(UploadEntity uploadEntity)
        {
            using var context = dataContextFactory.GetDataContext();
            // Upsert inserts the entity when no document with its id exists, and otherwise
            // replaces the stored one.
            context.Uploads.Upsert(uploadEntity);
        }

        public void UpdateUploadContentInfo(Guid uploadId, string contentId, int partsCount)
        {
            using var context = dataContextFactory.GetDataContext();
            var upload = context.Uploads.FindOne(s => s.Id == uploadId);

            // When no upload has this id, nothing is written and the caller gets no signal.
            if (upload != null)
            {
                upload.ContentId = contentId;
                upload.PartsCount = partsCount;
                // Only ContentId and PartsCount are changed; the rest of the stored document is
                // written back as it was read.
                context.Uploads.Update(upload);
            }
        }

        public void AddOrUpdate(PartEntity partEntity)
        {
            using var context = dataContextFactory.GetDataContext();
            // Same insert-or-replace behaviour as the upload overload, applied to the parts
            // collection.
            context.Parts.Upsert(partEntity);
        }

        public IEnumerable<PartEntity> GetUploadParts(Guid uploadId)
        {
            using var context = dataContextFactory.GetDataContext();
            return context.Parts.Find(x => x.UploadId == uploadId, limit: Int32.MaxValue);
        }

        public void DeleteUploadParts(Guid uploadId)
        {
            using var context = dataContextFactory.GetDataContext();
            context.Parts.DeleteMany(x => x.UploadId == uploadId);
        }

        public void AddParts(IEnumerable<PartEntity> uploadParts)
        {
            using var context = dataContextFactory.GetDataContext();
            // Parts are inserted in batches of 5000; for example, 12000 parts go in as batches of
            // 5000, 5000 and 2000.
            context.Parts.InsertBulk(uploadParts, 5000);
        }

        public void DeleteUploadsWithParts(IEnumerable<UploadEntity> uploads)
        {
            using var context = dataContextFactory.GetDataContext();
            context.Uploads.DeleteMany(upload => uploads.Contains(upload));

            // The ids are collected into a list so the part deletion can match each part's
            // UploadId against them.
            var uploadsIds = uploads.Select(upload => upload.Id).ToList();

            context.Parts.DeleteMany(part => uploadsIds.Contains(part.UploadId));
        }
    }
}
