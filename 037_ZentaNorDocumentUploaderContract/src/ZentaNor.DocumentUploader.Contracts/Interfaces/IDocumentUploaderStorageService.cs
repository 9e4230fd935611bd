/*
 * Persistence contract for upload records and their parts: reading uploads by a predicate, adding
 * or updating uploads and parts, recording content info and part count, and deleting parts or
 * whole uploads with their parts.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.DocumentUploader.Contracts.Interfaces
{
    public interface IDocumentUploaderStorageService
    {
        /// <summary>
        /// The filter is an expression tree, not a compiled delegate, so an implementation can
        /// inspect or translate it.
        /// </summary>
        IEnumerable<UploadEntity> GetUploadEntity(Expression<Func<UploadEntity, bool>> predicate);
        bool Update(UploadEntity uploadEntity);
        void AddOrUpdate(UploadEntity uploadEntity);
        void UpdateUploadContentInfo(Guid uploadId, string contentId, int partsCount);
        void AddOrUpdate(PartEntity partEntity);
        IEnumerable<PartEntity> GetUploadParts(Guid uploadId);
        void DeleteUploadParts(Guid uploadId);
        void AddParts(IEnumerable<PartEntity> uploadParts);
        void DeleteUploadsWithParts(IEnumerable<UploadEntity> uploads);
    }
}
