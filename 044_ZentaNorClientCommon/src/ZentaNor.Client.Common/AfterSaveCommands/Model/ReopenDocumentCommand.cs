/*
 * Data-contract command holding the file name to reopen. Unlike its siblings, it derives from the
 * Contracts base type rather than this namespace's BaseAfterSaveCommand.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class ReopenDocumentCommand : Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand
    {
        public ReopenDocumentCommand()
        {
        }

        public ReopenDocumentCommand(string fullFileName)
        {
            FullFileName = fullFileName;
        }

        [DataMember]
        public string FullFileName { get; set; }
    }
}
