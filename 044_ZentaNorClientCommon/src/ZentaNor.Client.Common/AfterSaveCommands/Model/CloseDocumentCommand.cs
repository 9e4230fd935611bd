/*
 * Data-contract command that carries only the full file name of a document to close; the
 * parameterless constructor leaves that name null.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class CloseDocumentCommand : BaseAfterSaveCommand
    {
        public CloseDocumentCommand()
        {
        }

        public CloseDocumentCommand(string fullFileName)
        {
            FullFileName = fullFileName;
        }

        [DataMember]
        public string FullFileName { get; set; }
    }
}
