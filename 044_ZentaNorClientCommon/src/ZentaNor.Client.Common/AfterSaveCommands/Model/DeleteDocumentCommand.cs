/*
 * Data-contract command holding only the identifier of a document to delete, chained to further
 * steps through the inherited OnSuccess and OnFail links.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class DeleteDocumentCommand : BaseAfterSaveCommand
    {
        public DeleteDocumentCommand()
        {
        }

        public DeleteDocumentCommand(string id)
        {
            Id = id;
        }
        [DataMember]
        public string Id { get; set; }
    }
}
