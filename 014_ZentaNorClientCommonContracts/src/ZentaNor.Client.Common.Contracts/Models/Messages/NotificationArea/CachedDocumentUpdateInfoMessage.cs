/*
 * Message pairing one LocalCachedDocumentInfo with a flag saying whether synchronization is in
 * progress. Both are set only by the constructor, and a null info is accepted as given.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class CachedDocumentUpdateInfoMessage
    {
        public CachedDocumentUpdateInfoMessage(LocalCachedDocumentInfo localCachedDocumentInfo, bool isSynchronizationInProgress)
        {
            LocalCachedDocumentInfo = localCachedDocumentInfo;
            IsSynchronizationInProgress = isSynchronizationInProgress;
        }

        public LocalCachedDocumentInfo LocalCachedDocumentInfo { get; private set; }
        public bool IsSynchronizationInProgress { get; private set; }
    }
}
