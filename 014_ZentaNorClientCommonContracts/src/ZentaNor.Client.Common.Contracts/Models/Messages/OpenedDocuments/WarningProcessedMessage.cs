/*
 * Mutable message naming a user, document id and version. Construction records UTC ticks and a new
 * GUID string as TriggerSource, which stays settable.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments
{
    public class WarningProcessedMessage
    {
        public WarningProcessedMessage()
        {
            UtcTicks = DateTime.UtcNow.Ticks;
            TriggerSource = Guid.NewGuid().ToString();
        }

        public string UserId { get; set; }

        public string DocumentId { get; set; }

        public int Version { get; set; }

        public long UtcTicks { get; }

        public string TriggerSource { get; set; }

    }
}
