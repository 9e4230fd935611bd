/*
 * Title update command that carries the echo info from its constructor and a DocumentName. Both
 * are serialized as data members.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class UpdateTitleCommand : BaseAfterSaveCommand
    {
        public UpdateTitleCommand(DocumentEchoInfo documentEchoInfo)
        {
            DocumentEchoInfo = documentEchoInfo;
        }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }

        [DataMember]
        public string DocumentName { get; set; }
    }
}
