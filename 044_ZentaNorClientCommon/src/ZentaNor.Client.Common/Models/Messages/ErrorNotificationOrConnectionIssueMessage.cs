/*
 * Message carrying an OperationResult and an Exception; both start null until the sender sets
 * them.
 */
using System;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class ErrorNotificationOrConnectionIssueMessage
    {
        
        public OperationResult OperationResult { get; set; }
        public Exception Exception { get; set; }
    }
}
