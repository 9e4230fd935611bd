using System;
using LiteDB;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces
{
    /// <summary>
    /// Data context for uploader
    /// </summary>
    public interface IDocumentUploaderDataContext : IDisposable
    {
        /// <summary>
        /// Database connection
        /// </summary>
        ILiteDatabase Database { get; }

        /// <summary>
        /// Uploads collection
        /// </summary>
        ILiteCollection<UploadEntity> Uploads { get; }

        /// <summary>
        /// Parts collection
        /// </summary>
        ILiteCollection<PartEntity> Parts { get; }
    }
}
