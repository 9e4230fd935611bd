/*
 * Drives a queue of PushActionInfo items that can be started, stopped and cleared, and fed singly,
 * in bulk or from the delay path. SuppressProcessingQueue returns an IDisposable, so suppression
 * can be scoped with a using block. IsInPushQueue checks whether a SyncItem is queued.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public interface IPushSynchronizer
    {
        HashSet<string> PathsToNotifiedFolders { get; }

        void StartProcessingQueue();
        void StopProcessingQueue();
        IDisposable SuppressProcessingQueue();
        void ClearQueue();
        void Enqueue(PushActionInfo pushActionInfo);
        void Enqueue(IEnumerable<PushActionInfo> pushActionInfos);

        bool IsInPushQueue(SyncItem syncItem);
        void EnqueueFromDelay(IEnumerable<PushActionInfo> pushActionInfos);
    }
}
