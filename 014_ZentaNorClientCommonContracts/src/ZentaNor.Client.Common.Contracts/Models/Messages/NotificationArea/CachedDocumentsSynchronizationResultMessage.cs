/*
 * Message wrapping one PredictionLocalCachingSynchronizationResult value. The value is set once by
 * the constructor and exposed through a property with a private setter.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class CachedDocumentsSynchronizationResultMessage
    {
        public CachedDocumentsSynchronizationResultMessage(PredictionLocalCachingSynchronizationResult synchronizationResult)
        {
            SynchronizationResult = synchronizationResult;
        }

        public PredictionLocalCachingSynchronizationResult SynchronizationResult { get; private set; }
    }
}
