/*
 * Data-contract command carrying only the full file name of the document to save; the
 * parameterless constructor leaves it null.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class SaveDocumentCommand : BaseAfterSaveCommand
    {
        public SaveDocumentCommand()
        {
        }

        public SaveDocumentCommand(string fullFileName)
        {
            FullFileName = fullFileName;
        }

        [DataMember]
        public string FullFileName { get; set; }
    }
}
