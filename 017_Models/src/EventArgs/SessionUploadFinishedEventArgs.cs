/*
 * Args for SessionUploadFinished: only the session's Guid, with no item data.
 */
using System;

namespace ZentaNor.DocumentImport.Contracts.EventArgs
{
    public class SessionUploadFinishedEventArgs
    {
        public Guid SessionId { get; set; }
    }
}
