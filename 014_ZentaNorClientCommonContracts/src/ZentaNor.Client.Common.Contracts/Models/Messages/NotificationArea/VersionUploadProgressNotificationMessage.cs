/*
 * Upload status message for one version, built either from a save status or from a progress
 * percentage. Status-based constructors set the percentage to 0, and percentage-based ones default
 * the status to Uploading. Each constructor records two stamps: LocalTicks, which a caller may
 * supply, and MessageGeneratedLocalTicks, always DateTime.Now at construction.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionUploadProgressNotificationMessage : VersionTicksNotificationMessageBase
    {
        /// <summary>
        /// Uses the current local time as LocalTicks, with no upload time and an empty backup file
        /// name.
        /// </summary>
        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, string versionLabel, SaveStatus saveStatus)
            : this(envelopeId, versionNumber, versionLabel, saveStatus, DateTime.Now.Ticks)
        { }

        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, string versionLabel, SaveStatus saveStatus, long localTicks)
            : this(envelopeId, versionNumber, versionLabel, saveStatus, localTicks, null, string.Empty)
        { }

        /// <summary>
        /// The initializer runs for every constructor, so the flag is true until someone sets it
        /// false.
        /// </summary>
        public bool ShouldPushUploadNotification { get; set; } = true;

        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, string versionLabel, 
            SaveStatus saveStatus, long localTicks, DateTime? uploadTime, string backupFileName)
        {
            LocalTicks = localTicks;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            VersionLabel = versionLabel;
            ProgressPercentage = 0;
            SaveStatus = saveStatus;
            UploadTime = uploadTime;
            BackupFileName = backupFileName;
            MessageGeneratedLocalTicks = DateTime.Now.Ticks; 
        }

        /// <summary>
        /// Progress form: stamps the current time and reports the status as Uploading.
        /// </summary>
        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber,
            string versionLabel, int progressPercentage) : this(envelopeId, versionNumber, versionLabel,
            progressPercentage, DateTime.Now.Ticks, SaveStatus.Uploading)
        { }

        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, 
            string versionLabel, int progressPercentage, long localTicks, SaveStatus saveStatus)
        {
            LocalTicks = localTicks;
            SaveStatus = saveStatus;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            VersionLabel = versionLabel;
            // This path leaves UploadTime and BackupFileName null, whereas the status constructors
            // store an empty backup name.
            ProgressPercentage = progressPercentage;
            MessageGeneratedLocalTicks = DateTime.Now.Ticks;
        }

        public SaveStatus SaveStatus { get; private set; }

        public int ProgressPercentage { get; private set; }

        public DateTime? UploadTime { get; private set; }

        public string BackupFileName { get; private set; }

        /// <summary>
        /// No constructor sets this, so it keeps the enum's default value until assigned.
        /// </summary>
        public UploadFailureReason UploadFailureReason { get; set; }

        public long MessageGeneratedLocalTicks { get; }
        public override string ToString()
        {
            return $"UploadProgress::{LocalTicks}::{SaveStatus}::'{ProgressPercentage}'::{EnvelopeId}::{VersionNumber}";
        }
    }
}
