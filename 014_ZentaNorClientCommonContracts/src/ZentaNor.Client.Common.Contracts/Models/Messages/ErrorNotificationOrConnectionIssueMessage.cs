/*
 * Carries an operation result, an exception, or both, describing an error or a connection issue.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using System;
    using Client.COM;
    using Rest.Contracts.Models;

    public class ErrorNotificationOrConnectionIssueMessage
    {
        public OperationResult OperationResult { get; set; }

        public Exception Exception { get; set; }
    }
}
