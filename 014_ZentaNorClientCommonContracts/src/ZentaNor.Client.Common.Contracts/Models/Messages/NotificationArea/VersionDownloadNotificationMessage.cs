/*
 * Version message saying whether a download is in progress, with a tick stamp. The shorter
 * constructor passes DateTime.Now ticks to the full one, which sets the inherited envelope id,
 * version number and label.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea
{
    public class VersionDownloadNotificationMessage : VersionTicksNotificationMessageBase
    {
        public VersionDownloadNotificationMessage(string envelopeId, int versionNumber, string versionLabel, bool isDownloading) : this(envelopeId, versionNumber, versionLabel, isDownloading, DateTime.Now.Ticks)
        { }

        public VersionDownloadNotificationMessage(string envelopeId, int versionNumber, string versionLabel, bool isDownloading, long ticks)
        {
            LocalTicks = ticks;
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            VersionLabel = versionLabel;
            IsDownloading = isDownloading;
        }

        public bool IsDownloading { get; private set; }

        public override string ToString()
        {
            // Gives text like DownloadProgress::True::'env'::2::ticks; the version label is not
            // included.
            return $"DownloadProgress::{IsDownloading}::'{EnvelopeId}'::{VersionNumber}::{LocalTicks}";
        }
    }
}
