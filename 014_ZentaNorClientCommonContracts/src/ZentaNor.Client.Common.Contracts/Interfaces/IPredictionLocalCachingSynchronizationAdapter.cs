/*
 * Stores synchronization state for prediction caching: the next sync date, which can be read or
 * deleted, and the last synchronization result. The setter takes the date as a string, while the
 * getter returns DateTime?.
 */
using System;

using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPredictionLocalCachingSynchronizationAdapter
    {
        DateTime? GetNextSyncDate();
        PredictionLocalCachingSynchronizationResult GetLastSynchronizationResult();
        void SetSynchronizationData(string userId, string nextSyncDate, PredictionLocalCachingSynchronizationResult synchronizationResult);
        void DeleteNextSyncDate();
    }
}
