/*
 * Exposes the LiteDB database and its typed document import collections. As IDisposable, disposing
 * one context may or may not close the shared database.
 */
using System;
using LiteDB;
using ZentaNor.DocumentImport.DAL.Models;

namespace ZentaNor.DocumentImport.DAL.LiteDB.Interfaces
{
    /// <summary>
    /// Data context for document import
    /// </summary>
    public interface IDocumentImportDataContext : IDisposable
    {
        ILiteDatabase Database { get; }

        ILiteCollection<DocumentImportSessionEntity> SessionEntriesCollection { get; }

        ILiteCollection<FileSystemEntryEntity> FileSystemEntriesCollection { get; }

        ILiteCollection<SplunkLogEntity> SplunkLogsQueue { get; }

        ILiteCollection<SplunkLogEntity> FailedSplunkLogs { get; }
    }
}
