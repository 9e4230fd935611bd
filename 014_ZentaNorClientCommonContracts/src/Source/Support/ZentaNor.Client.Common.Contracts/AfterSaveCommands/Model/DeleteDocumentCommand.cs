/*
 * After-save command that names its document by Id, which is serialized as a data member.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model
{
    [DataContract]
    public class DeleteDocumentCommand : BaseAfterSaveCommand
    {
        [DataMember]
        public string Id { get; set; }
    }
}
