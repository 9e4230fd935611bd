/*
 * Opens the database's four collections once, in the constructor, by fixed names: sessions, file
 * system entries, a queue of Splunk log entries and a store of failed ones. Callers reach them
 * through the properties. Disposing closes the database only when the creator passed
 * shouldDisposeDatabase as true, so a database the caller still owns stays open.
 */
using System;
using LiteDB;
using ZentaNor.DocumentImport.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.DocumentImport.DAL.LiteDB
{
    public class DocumentImportDataContext : IDocumentImportDataContext
    {
        /// <summary>
        /// False when the caller keeps ownership of the database; Dispose then leaves it open.
        /// </summary>
        readonly bool shouldDisposeDatabase;
        bool isDisposed;

        public DocumentImportDataContext(ILiteDatabase database, bool shouldDisposeDatabase)
        {
            this.shouldDisposeDatabase = shouldDisposeDatabase;

            Database = database;
            SessionEntriesCollection = database.GetCollection<DocumentImportSessionEntity>("DocumentImportSessions");
            FileSystemEntriesCollection = database.GetCollection<FileSystemEntryEntity>("DocumentImportEntries");
            SplunkLogsQueue = database.GetCollection<SplunkLogEntity>("DocumentImportSplunkLogsQueue");
            FailedSplunkLogs = database.GetCollection<SplunkLogEntity>("DocumentImportFailedSplunkLogs");
        }

        public ILiteDatabase Database { get; }

        public ILiteCollection<DocumentImportSessionEntity> SessionEntriesCollection { get; }

        public ILiteCollection<FileSystemEntryEntity> FileSystemEntriesCollection { get; }

        public ILiteCollection<SplunkLogEntity> SplunkLogsQueue { get; }

        public ILiteCollection<SplunkLogEntity> FailedSplunkLogs { get; }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call stops here and does nothing.
            if (isDisposed)
            {
                return;
            }

            // With disposing false, only the flag is set and the database is not touched.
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
