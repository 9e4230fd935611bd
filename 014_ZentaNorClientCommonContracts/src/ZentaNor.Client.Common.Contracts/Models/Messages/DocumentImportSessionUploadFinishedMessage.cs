/*
 * Signals that the import session identified by this GUID finished uploading.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class DocumentImportSessionUploadFinishedMessage
    {
        public Guid SessionId { get; set; }
    }
}
