/*
 * Message with an any-warning flag, stamped once at construction with DateTime.UtcNow ticks in a
 * get-only property.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments
{
    public class OpenDocumentsWarningStatusMessage
    {
        public OpenDocumentsWarningStatusMessage()
        {
            UtcTicks = DateTime.UtcNow.Ticks;
        }

        public bool IsAnyWarning { get; set; }

        public long UtcTicks { get;}
    }
}
