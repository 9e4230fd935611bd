using System;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure
{
    public static class NdSyncClientExtensions
    {
        /// <summary>
        /// Calls the ZentaNor server through the sync client so that a failed call (no connection, a broken answer)
        /// comes back as a failed result of the same type, for the synchronization to handle like any other failure.
        /// A canceled call stays canceled.
        /// </summary>
        public static TResult CallRestSafely<TResult>(this INdSyncClient ndSyncClient, Func<INdSyncClient, TResult> restCall)
            where TResult : OperationResult, new()
        {
            try
            {
                return restCall(ndSyncClient);
            }
            catch (Exception exception) when (!(exception is OperationCanceledException))
            {
                return new TResult { Status = OperationStatus.ConnectionIssue, StatusMessage = exception.Message };
            }
        }
    }
}
