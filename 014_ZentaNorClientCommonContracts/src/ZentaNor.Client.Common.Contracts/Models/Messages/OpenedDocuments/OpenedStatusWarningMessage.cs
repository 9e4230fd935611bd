/*
 * Mutable message describing one opened document version for a user: ids, version number and
 * label, and file path. Construction stamps UTC ticks and a new GUID string as TriggerSource,
 * which callers may replace.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments
{
    public class OpenedStatusWarningMessage
    {
        public OpenedStatusWarningMessage()
        {
            UtcTicks = DateTime.UtcNow.Ticks;
            TriggerSource = Guid.NewGuid().ToString();
        }

        public string UserId { get; set; }

        public string EnvelopId { get; set; }

        public string DocumentIdentifier { get; set; }

        public int Version { get; set; }

        public string VersionLabel { get; set; }

        public string FilePath { get; set; }

        public long UtcTicks { get; }

        public string TriggerSource { get; set; }
    }
}
