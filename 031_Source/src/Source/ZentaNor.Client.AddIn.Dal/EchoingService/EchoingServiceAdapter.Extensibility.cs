using System;

namespace ZentaNor.Client.AddIn.Dal
{
    // The extensibility API's task queue and session titles are kept by the client host itself (its ExtensibilityDataAdapter);
    // the client host's service has no operation for them, so the add-ins' adapter cannot reach them.
    public partial class EchoingServiceAdapter
    {
        public void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret, bool setIsOfficialOnUpload)
            => throw new NotSupportedException(nameof(AddTaskQueueItem));

        public void SaveExtensibilityTitle(string clientId, string title)
            => throw new NotSupportedException(nameof(SaveExtensibilityTitle));
    }
}
