/*
 * Two contracts for Splunk telemetry. The publisher has one logging method per event kind, and all
 * but the external-event method take the target process info plus a typed content object. The
 * uploader queues serialized event JSON, uploads it asynchronously, uploads previously failed
 * logs, and raises ThresholdReached.
 */
using System;
using System.Threading.Tasks;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.EmailManagement.AttachMatch.SplunkModels;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ISplunkEventsPublisher
    {
        void LogException(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo);
        void LogDeletionFailure(TargetProcessInfo targetProcessInfo, ShellDeletionFailure content);
        void LogNewUnofficialVersionCreated(TargetProcessInfo targetProcessInfo, NewUnofficialVersion content);
        void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content);
        void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content);
        void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content);
        void LogDocumentOperation(TargetProcessInfo targetProcessInfo, DocumentOperationInfo content);
        void LogUserEnvironmentInfo(TargetProcessInfo targetProcessInfo, UserEnvironmentInfo content);
        void LogEchoFolderInfo(TargetProcessInfo targetProcessInfo, EchoFolderInfo content);
        void LogEmailAttachmentSavingInfo(TargetProcessInfo targetProcessInfo, AttachMatchEventContent attachMatchEventContent);
        /// <summary>
        /// Unlike the other methods, takes event info and event data interfaces rather than
        /// TargetProcessInfo plus content.
        /// </summary>
        void LogExternalEventInfo(ISplunkEventInfo splunkEventInfo, ISplunkEventData splunkEventData);
    }

    public interface ISplunkEventsUploader
    {
        void Enqueue(string splunkEventJson);
        /// <summary>
        /// Upload returns a Task, while Enqueue and UploadFailedLogs are synchronous.
        /// </summary>
        Task Upload();
        void UploadFailedLogs();

        /// <summary>
        /// This is a plain EventHandler, so subscribers get no detail beyond the sender.
        /// </summary>
        event EventHandler ThresholdReached;
    }
}
