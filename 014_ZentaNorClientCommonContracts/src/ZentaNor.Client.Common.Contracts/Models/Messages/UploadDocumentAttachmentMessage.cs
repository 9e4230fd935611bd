/*
 * Attachment upload report. Attachment name, full file path and save status are set only by the
 * constructor, while the backup file name and failure text are settable and start null.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    public class UploadDocumentAttachmentMessage
    {
        public UploadDocumentAttachmentMessage(string documentAttachmentName, string fullFilePath, SaveStatus saveStatus)
        {
            DocumentAttachmentName = documentAttachmentName;
            FullFilePath = fullFilePath;
            SaveStatus = saveStatus;
        }

        public string FullFilePath { get; private set; }

        public string DocumentAttachmentName { get; private set; }

        public SaveStatus SaveStatus { get; private set; }

        public string BackupFileName { get; set; }

        public string SaveFailedMessage { get; set; }
    }
}
