/*
 * Stamp update command that carries the echo info from its constructor, a target file and two
 * flags. The flags cover location conflict checks and forcing updates on read-only documents.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class UpdateStampCommand : BaseAfterSaveCommand
    {
        public UpdateStampCommand(DocumentEchoInfo documentEchoInfo)
        {
            DocumentEchoInfo = documentEchoInfo;
        }
        
        [DataMember]
        public bool CheckStampLocationConflicts { get; set; }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        [DataMember]
        public string FullFileName { get; set; }

        [DataMember]
        public bool ForceUpdateReadOnlyDocument { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so it is dropped when the command is serialized.
        /// </summary>
        public bool IsOpeningMode { get; set; }
    }
}
