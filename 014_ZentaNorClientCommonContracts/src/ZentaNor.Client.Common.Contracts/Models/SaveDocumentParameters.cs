/*
 * Carries the options for one document save, such as the local file, recent-list and
 * official-version flags, and whether to retry uploads or delete on failure.
 */
namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SaveDocumentParameters
    {
        /// <summary>
        /// Only RetryUploads starts true. The other flags start false and PreviousOfficialVersion
        /// starts null, either here or by default.
        /// </summary>
        public SaveDocumentParameters()
        {
            this.PersistLastModified = false;
            this.RetryUploads = true;
            this.LogOverwriteAction = false;
        }

        [DataMember]
        public string LocalFileName { get; set; }

        [DataMember]
        public bool AddToRecent { get; set; }

        [DataMember]
        public bool PersistLastModified { get; set; }

        [DataMember]
        public bool RetryUploads { get; set; }

        [DataMember]
        public bool LogOverwriteAction { get; set; }

        [DataMember]
        public string OriginalDocumentName { get; set; }

        [DataMember]
        public bool DeleteIfFailed { get; set; }

        [DataMember]
        public int? PreviousOfficialVersion { get; set; }

        [DataMember]
        public bool SetOfficial { get; set; }
    }
}
