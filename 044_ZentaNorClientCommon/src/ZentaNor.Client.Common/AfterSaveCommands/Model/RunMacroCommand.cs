/*
 * Data-contract command carrying the document echo record for a macro-run step; the parameterless
 * constructor leaves that record null.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class RunMacroCommand : BaseAfterSaveCommand
    {
        public RunMacroCommand()
        {
        }

        public RunMacroCommand(DocumentEchoInfo documentEchoInfo)
        {
            DocumentEchoInfo = documentEchoInfo;
        }

        [DataMember]
        public DocumentEchoInfo DocumentEchoInfo { get; set; }
    }
}
