/*
 * Notification messages about documents and their versions, arranged as a hierarchy. Every message
 * has an EnvelopeId, version messages add a VersionNumber, and timed ones add LocalTicks. The
 * convenience constructors of the timed messages stamp LocalTicks with DateTime.Now.Ticks, while
 * the other constructors take ticks from the caller. ToString on the info, download and upload
 * messages gives a '::'-separated line of their fields, with the envelope id in single quotes.
 */
using System;

namespace ZentaNor.Client.Common.Models.Messages.NotificationArea
{
    public abstract class DocumentNotificationMessageBase
    {
        public string EnvelopeId { get; set; }
    }

    public class DocumentInfoNotificationMessage : DocumentNotificationMessageBase
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Version messages set their fields in the constructor, but EnvelopeId and VersionNumber stay
    /// publicly settable through the bases.
    /// </summary>
    public class DeleteDocumentVersionMessage : VersionNotificationMessageBase
    {
        public DeleteDocumentVersionMessage(string envelopeId, int versionNumber)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
        }
    }

    public class DocumentCheckInNotificationMessage : VersionNotificationMessageBase
    {
        public DocumentCheckInNotificationMessage(string envelopeId, int versionNumber)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
        }
    }

    /// <summary>
    /// When set by a convenience constructor, LocalTicks holds DateTime.Now.Ticks, counted in
    /// 100-nanosecond intervals of local time.
    /// </summary>
    public abstract class VersionTicksNotificationMessageBase : VersionNotificationMessageBase
    {
        public long LocalTicks { get; set; }
    }
    public class VersionInfoNotificationMessage : VersionTicksNotificationMessageBase
    {
        public string Extension { get; set; }

        /// <summary>
        /// Example: Extension docx, envelope e1 and version 3 give VersionInfo::docx::'e1'::3::
        /// followed by the ticks.
        /// </summary>
        public override string ToString()
        {
            return $"VersionInfo::{Extension}::'{EnvelopeId}'::{VersionNumber}::{LocalTicks}";
        }
    }

    public class VersionDownloadNotificationMessage : VersionTicksNotificationMessageBase
    {
        /// <summary>
        /// Stamps the current local time; the four-argument form lets the caller pass an earlier
        /// timestamp instead.
        /// </summary>
        public VersionDownloadNotificationMessage(string envelopeId, int versionNumber, bool isDownloading)
            :this(envelopeId, versionNumber, isDownloading, DateTime.Now.Ticks) {}

        public VersionDownloadNotificationMessage(string envelopeId, int versionNumber, bool isDownloading, long ticks)
        {
            LocalTicks = ticks;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            IsDownloading = isDownloading;
        }

        public bool IsDownloading { get; private set; }

        public override string ToString()
        {
            return $"DownloadProgress::{IsDownloading}::'{EnvelopeId}'::{VersionNumber}::{LocalTicks}";
        }
    }

    public class VersionUploadProgressNotificationMessage : VersionTicksNotificationMessageBase
    {
        /// <summary>
        /// Status-only forms: ProgressPercentage is 0, UploadTime is null and BackupFileName is an
        /// empty string.
        /// </summary>
        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber,
            SaveStatus saveStatus)
            : this(envelopeId, versionNumber, saveStatus, DateTime.Now.Ticks, null, string.Empty) { }

        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber,
            SaveStatus saveStatus, long localTicks)
            : this(envelopeId, versionNumber, saveStatus, localTicks, null, string.Empty) { }

        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber,
            SaveStatus saveStatus, long localTicks, DateTime? uploadTime, string backupFileName)
        {
            LocalTicks = localTicks;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            ProgressPercentage = 0;
            SaveStatus = saveStatus;
            UploadTime = uploadTime;
            BackupFileName = backupFileName;
        }

        /// <summary>
        /// Progress form: the status is always Uploading and the ticks are now. UploadTime and
        /// BackupFileName stay null, whereas the status forms set BackupFileName to an empty
        /// string.
        /// </summary>
        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, int progressPercentage)
        : this(envelopeId, versionNumber, progressPercentage, DateTime.Now.Ticks, SaveStatus.Uploading){}


        public VersionUploadProgressNotificationMessage(string envelopeId, int versionNumber, int progressPercentage, long localTicks, SaveStatus saveStatus)
        {
            LocalTicks = localTicks;
            SaveStatus = saveStatus;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            ProgressPercentage = progressPercentage;
        }

        public SaveStatus SaveStatus { get; private set; }
        public int ProgressPercentage { get; private set; }
        public DateTime? UploadTime {get; private set; }
        public string BackupFileName { get; private set; }

        public override string ToString()
        {
            // Example: new VersionUploadProgressNotificationMessage("e1", 2, 40) prints
            // UploadProgress::Uploading::40::'e1'::2:: and then its ticks.
            return $"UploadProgress::{SaveStatus}::{ProgressPercentage}::'{EnvelopeId}'::{VersionNumber}::{LocalTicks}";
        }
    }

    /// <summary>
    /// Has no constructor, so callers set ticks, envelope, version and IsReadOnly through
    /// initializers.
    /// </summary>
    public class VersionOpenedNotificationMessage : VersionTicksNotificationMessageBase
    {
        public bool IsReadOnly { get; set; }
    }

    public class VersionClosedNotificationMessage : VersionNotificationMessageBase
    {
        
    }

    /// <summary>
    /// Declared after its subclasses, which C# allows; VersionNumber is set by subclass
    /// constructors or by initializers.
    /// </summary>
    public abstract class VersionNotificationMessageBase : DocumentNotificationMessageBase
    {
        public int VersionNumber { get; set; }
    }
}
