/*
 * Data-contract command carrying the document echo record needed for a title-update step; the
 * parameterless constructor leaves it null.
 */
using System.Runtime.Serialization;

using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class UpdateTitleCommand : BaseAfterSaveCommand
    {
        public UpdateTitleCommand()
        {
            
        }

        public UpdateTitleCommand(DocumentEchoInfo documentEchoInfo)
        {
            DocumentEchoInfo = documentEchoInfo;
        }
        [DataMember] public DocumentEchoInfo DocumentEchoInfo { get; set; }
    }
}
