/*
 * Data-contract command naming a file to upload, with a flag saying whether the upload should also
 * add the document to recent items.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.AfterSaveCommands.Model
{
    [DataContract]
    public class UploadDocumentCommand : BaseAfterSaveCommand
    {
        public UploadDocumentCommand()
        {
        }

        public UploadDocumentCommand(string fullFileName, bool addToRecent)
        {
            FullFileName = fullFileName;
            AddToRecent = addToRecent;
        }

        [DataMember]
        public string FullFileName { get; set; }
        [DataMember]
        public bool AddToRecent { get; set; }
    }
}
