/*
 * Declares a watcher with start and stop calls, an on/off flag, and an observable of change
 * batches of the same type that IDirectoryChangeHandler takes.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.FileSystemListener.Models;
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IDirectoryChangeWatcher
    {
        bool IsWatcherTurnedOn { get; }

        IObservable<IList<FileSystemItemChangeInfoBase>> FileSystemChanges { get; }

        void StartWatching();

        void StopWatching();
    }
}
