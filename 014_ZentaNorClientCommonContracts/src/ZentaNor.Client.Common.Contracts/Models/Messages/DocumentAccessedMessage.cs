/*
 * Records a document access by ID, version, version label and user. The UTC tick timestamp is
 * fixed when the message is constructed and cannot be changed afterwards.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentAccessedMessage
    {
        public DocumentAccessedMessage()
        {
            UtcTicks = DateTime.UtcNow.Ticks;
        }

        public string DocumentId { get; set; }

        public int Version { get; set; }

        public string VersionLabel { get; set; }

        public string UserId { get; set; }

        public long UtcTicks { get; }
    }
}
