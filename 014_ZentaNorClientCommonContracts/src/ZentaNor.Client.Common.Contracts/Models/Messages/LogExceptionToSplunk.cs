/*
 * Pairs a process and thread snapshot with exception details for logging to Splunk. Both are
 * passed to the constructor but remain settable afterwards.
 */
using ZentaNor.Client.Common.Contracts.Models.Splunk;

namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class LogExceptionToSplunkMessage
    {
        public LogExceptionToSplunkMessage(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo)
        {
            this.TargetProcessInfo = targetProcessInfo;
            this.ExceptionInfo = exceptionInfo;
        }

        public TargetProcessInfo TargetProcessInfo { get; set; }

        public ExceptionInfo ExceptionInfo { get; set; }
    }
}
