/*
 * Backup contract set up by Initialize with a work folder and user, then creating unique backup
 * files for a given or the current user, backing up attachments, and backing up an echoed document
 * with an option to push a notification.
 */
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INdDocumentsBackupManager
    {
        void Initialize(string workFolder, string currentUserId);

        string BackupFileIfHasNotUploadedChanges(DocumentEchoInfo echoInfo, bool pushNotificationIfBackedUp);

        string CreateUniqueBackupFileForUser(string userId, string fileName);

        string CreateUniqueBackupFileForCurrentUser(string fileName);
        
        string BackupDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment);

        string CurrentBackupFolderPath { get; }
    }
}
