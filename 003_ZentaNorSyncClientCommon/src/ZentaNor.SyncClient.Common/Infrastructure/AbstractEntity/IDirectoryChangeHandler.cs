/*
 * Declares a consumer of file-system change batches, which arrive as an observable of lists of
 * FileSystemItemChangeInfoBase. It can start and stop processing and has an on/off flag. Its
 * suppression call returns an IDisposable, so the suppression can be scoped with a using
 * statement.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IDirectoryChangeHandler
    {
        bool IsChangeHandlerTurnedOn { get; }

        void StartProcessing(IObservable<IList<FileSystemItemChangeInfoBase>> fileSystemChangesObservable);

        void StopProcessing();

        IDisposable SuppressHandlingChanges(IObservable<IList<FileSystemItemChangeInfoBase>> fileSystemChangesObservable);
    }
}
