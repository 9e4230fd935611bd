/*
 * Stores, per user id, the date of the last synchronization as text and the result of that
 * synchronization.
 */
using LiteDB;
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Dal.Entities
{
    public class PredictionLocalCachingSyncronizationEntity
    {
        [BsonId]
        public string UserId { get; set; }

        public string SynchronizationDate { get; set; }

        public PredictionLocalCachingSynchronizationResult LastSynchronizationResult { get; set; }
    }
}
