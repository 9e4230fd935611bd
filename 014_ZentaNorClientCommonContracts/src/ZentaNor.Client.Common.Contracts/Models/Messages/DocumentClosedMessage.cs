/*
 * Records a document close by ID, version and user, stamped with construction-time UTC ticks.
 * TriggerSource defaults to a fresh GUID string, so each instance differs unless a caller
 * overwrites it.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentClosedMessage
    {
        public DocumentClosedMessage()
        {
            UtcTicks = DateTime.UtcNow.Ticks;

            TriggerSource = Guid.NewGuid().ToString();
        }

        public string DocumentId { get; set; }

        public int Version { get; set; }

        public string UserId { get; set; }

        public long UtcTicks { get; }

        public string TriggerSource { get; set; }
    }
}
