/*
 * Upload command that names the file and records how the upload should be handled. Every property
 * is a serialized data member.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class UploadDocumentCommand: BaseAfterSaveCommand
    {
        [DataMember]
        public string FullFileName { get; set; }

        [DataMember]
        public bool AddToRecent { get; set; }

        [DataMember]
        public bool LogOverwriteAction { get; set; }

        [DataMember]
        public string OriginalDocumentName { get; set; }

        /// <summary>
        /// Nullable, so null means no previous official version was given.
        /// </summary>
        [DataMember]
        public int? PreviousOfficialVersion { get; set; }
        
        /// <summary>
        /// Flag passed along for the failure case. This class does nothing with it itself.
        /// </summary>
        [DataMember]
        public bool DeleteIfFailed { get; set; }

        [DataMember]
        public bool SetOfficial { get; set; }
    }
}
