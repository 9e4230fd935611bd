using System;

namespace ZentaNor.Rest.Client
{
    /// <summary>Progress of the upload of the content of a document version.</summary>
    public class UploadProgressChangedEventArgs : EventArgs
    {
        public UploadProgressChangedEventArgs(string envelopeId, int versionNumber, int progressPercentage)
        {
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber;
            ProgressPercentage = progressPercentage;
        }

        public string EnvelopeId { get; }

        public int VersionNumber { get; }

        public int ProgressPercentage { get; }
    }
}
