/*
 * Turns the host's events into single JSON lines and hands them to an upload queue. Each typed Log
 * method wraps its payload in a Splunk content object and passes it to Publish. Publish fills in
 * the severity, the OS version and the caller's process and thread, then calls SetUser, which adds
 * the UTC time, the ZentaNor user id and the encrypted Windows SID, and the serialized text goes
 * to the uploader's Enqueue. LogExternalEventInfo also goes through SetUser, but it builds a
 * JObject so that a COM caller's free-form key/value data can be merged into the event.
 */
using System;
using System.Security.Principal;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.EmailManagement.AttachMatch.SplunkModels;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// The host's Splunk events: each event gets the process and thread it comes from, the user (the ZentaNor user id and
    /// the encrypted Windows SID) and the time, and is queued for upload as JSON
    /// </summary>
    public class SplunkEventsPublisher : ISplunkEventsPublisher
    {
        /// <summary>
        /// Severity strings written into each event; only the exception and shell-deletion-failure
        /// events pass Error, and every other typed event falls back to Information through
        /// Publish's default argument.
        /// </summary>
        private const string InformationSeverity = "Information";
        private const string ErrorSeverity = "Error";

        private readonly ISplunkEventsUploader splunkEventsUploader;
        private readonly IUserAdapter userAdapter;
        private readonly ICryptographer cryptographer;

        public SplunkEventsPublisher(ISplunkEventsUploader splunkEventsUploader, IUserAdapter userAdapter, ICryptographer cryptographer)
        {
            this.splunkEventsUploader = splunkEventsUploader;
            this.userAdapter = userAdapter;
            this.cryptographer = cryptographer;
        }

        public void LogException(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo) =>
            Publish(new SplunkExceptionEventContent { ExceptionInfo = exceptionInfo }, targetProcessInfo, ErrorSeverity);

        public void LogDeletionFailure(TargetProcessInfo targetProcessInfo, ShellDeletionFailure content) =>
            Publish(new SplunkShellDeletionFailureEventContent { FailureInfo = content }, targetProcessInfo, ErrorSeverity);

        public void LogNewUnofficialVersionCreated(TargetProcessInfo targetProcessInfo, NewUnofficialVersion content) =>
            Publish(new SplunkNewUnofficialVersionContent { NewUnofficialVersionInfo = content }, targetProcessInfo);

        public void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content) =>
            Publish(new SplunkLocalBackupFileCreatedContent { BackupInfo = content }, targetProcessInfo);

        public void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content) =>
            Publish(new SplunkTimeBenchmarkContent { TimeBenchmark = content }, targetProcessInfo);

        public void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content) =>
            Publish(new SplunkAddinLoadTimeContent { AddinLoadTime = content }, targetProcessInfo);

        public void LogDocumentOperation(TargetProcessInfo targetProcessInfo, DocumentOperationInfo content) =>
            Publish(new SplunkDocumentOperationEvenContent { OperationInfo = content }, targetProcessInfo);

        public void LogUserEnvironmentInfo(TargetProcessInfo targetProcessInfo, UserEnvironmentInfo content) =>
            Publish(new SplunkUserEnvironmentInfoEventContent { UserEnvironmentInfo = content }, targetProcessInfo);

        public void LogEchoFolderInfo(TargetProcessInfo targetProcessInfo, EchoFolderInfo content) =>
            Publish(new SplunkEchoFilderInfoEventContent { EchoFolderInfo = content }, targetProcessInfo);

        public void LogEmailAttachmentSavingInfo(TargetProcessInfo targetProcessInfo, AttachMatchEventContent attachMatchEventContent) =>
            Publish(new SplunkEmailAttachmentSavingInfoEventContent { AttachMatchEventData = attachMatchEventContent }, targetProcessInfo);

        /// <summary>
        /// An event of an outside application (COM): its caller, severity, environment and process as it gives them, with its data
        /// </summary>
        public void LogExternalEventInfo(ISplunkEventInfo splunkEventInfo, ISplunkEventData splunkEventData)
        {
            // Process, thread and environment are taken from the outside caller as given, not from
            // Environment.OSVersion or a TargetProcessInfo as in Publish.
            var content = new SplunkEventContent
            {
                Severity = splunkEventInfo.Severity,
                EnvironmentInfo = splunkEventInfo.EnvironmentInfo,
                ProcessId = splunkEventInfo.ProcessId,
                ProcessName = splunkEventInfo.ProcessName,
                ThreadId = splunkEventInfo.ThreadId,
                ThreadName = splunkEventInfo.ThreadName
            };
            // SetUser has to run before JObject.FromObject, or the time and user fields would be
            // missing from the object that gets serialized.
            SetUser(content);

            var splunkEvent = JObject.FromObject(content);
            // Caller and the data pairs are written after the content, so a data key that matches
            // a content property name (for example Severity) replaces that property's value, and a
            // repeated key replaces the earlier one.
            splunkEvent["Caller"] = splunkEventInfo.Caller;
            foreach (var data in splunkEventData.GetEventData())
            {
                splunkEvent[data.Key] = data.Value;
            }

            // Formatting.None keeps each external event on one line of JSON, like the events
            // serialized by Publish.
            splunkEventsUploader.Enqueue(splunkEvent.ToString(Formatting.None));
        }

        private void Publish(SplunkEventContent content, TargetProcessInfo targetProcessInfo, string severity = InformationSeverity)
        {
            content.Severity = severity;
            content.EnvironmentInfo = Environment.OSVersion.VersionString;
            // A null targetProcessInfo leaves the four process and thread fields null instead of
            // throwing.
            content.ProcessId = targetProcessInfo?.ProcessId;
            content.ProcessName = targetProcessInfo?.ProcessName;
            content.ThreadId = targetProcessInfo?.ThreadId;
            content.ThreadName = targetProcessInfo?.ThreadName;
            SetUser(content);

            splunkEventsUploader.Enqueue(JsonConvert.SerializeObject(content));
        }

        private void SetUser(SplunkEventContent content)
        {
            content.DateTime = DateTime.UtcNow;
            // .Result blocks the calling thread until the user id task completes; a failed task
            // surfaces here as an AggregateException.
            content.UserGuid = userAdapter.GetCurrentUserId().Result;
            // When the current Windows identity has no SID, an empty string is encrypted instead,
            // so Encrypt never receives null from here.
            content.UserSID = cryptographer.Encrypt(WindowsIdentity.GetCurrent().User?.Value ?? string.Empty);
        }
    }
}
