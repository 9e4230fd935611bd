/*
 * Wraps a LiteDB database and exposes its upload and part collections, resolving each collection
 * only on first access through a Lazy. Disposing the context disposes the database only when the
 * constructor was told to, and repeated disposal does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LiteDB;
using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.DocumentUploader.DAL.LiteDB
{

    public class DocumentUploaderDataContext : IDocumentUploaderDataContext
    {
        /// <summary>
        /// When false, Dispose leaves the database open, so whoever passed it in can keep using it.
        /// </summary>
        readonly bool shouldDisposeDatabase;
        readonly Lazy<ILiteCollection<UploadEntity>> uploads;
        readonly Lazy<ILiteCollection<PartEntity>> parts;
        bool isDisposed;

        [SuppressMessage("ReSharper", "AccessToModifiedClosure",
            Justification = "Deliberate bending. Dispose is called iff the object is disposed.")]
        public DocumentUploaderDataContext(ILiteDatabase database, bool shouldDisposeDatabase)
        {
            this.shouldDisposeDatabase = shouldDisposeDatabase;

            Database = database;
            // GetCollection is passed as a method group, so no collection is resolved until
            // Uploads is first read; later reads reuse the cached value.
            uploads = new Lazy<ILiteCollection<UploadEntity>>(database.GetCollection<UploadEntity>);
            parts = new Lazy<ILiteCollection<PartEntity>>(database.GetCollection<PartEntity>);
        }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global",
            Justification = "Is used by contract consumers")]
        public ILiteDatabase Database { get; }

        public ILiteCollection<UploadEntity> Uploads => uploads.Value;
        public ILiteCollection<PartEntity> Parts => parts.Value;

        protected virtual void Dispose(bool disposing)
        {
            // Makes Dispose idempotent: a second call returns before touching the database.
            if (isDisposed)
            {
                return;
            }

            if (disposing && shouldDisposeDatabase)
            {
                Database?.Dispose();
            }

            isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
