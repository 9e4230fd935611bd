/*
 * After-save command that carries only the document echo info. The constructor sets the echo info,
 * and it is serialized as a data member.
 */
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class RunMacroCommand : BaseAfterSaveCommand
    {
        public RunMacroCommand(DocumentEchoInfo documentEchoInfo)
        {
            DocumentEchoInfo = documentEchoInfo;
        }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }
    }
}
