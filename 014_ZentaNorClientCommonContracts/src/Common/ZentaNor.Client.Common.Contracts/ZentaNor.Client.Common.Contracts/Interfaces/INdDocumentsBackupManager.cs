/*
 * A backup folder manager started with a work folder and user ID. It backs up echoed documents and
 * attachments and creates unique backup files, and the backup methods return paths as strings.
 */
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface INdDocumentsBackupManager
{
    void Start(string workFolder, string currentUserId);

    void Stop();

    string BackupFileIfHasNotUploadedChanges(DocumentEchoInfo echoInfo, bool pushNotificationIfBackedUp, bool notifyIfBackupFileExists = false);

    // will create unique file and return full file path
    string CreateUniqueBackupFileForUser(string userId, string fileName);

    /// <summary>
    /// The current-user counterpart of CreateUniqueBackupFileForUser.
    /// </summary>
    string CreateUniqueBackupFileForCurrentUser(string fileName);

    string BackupDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment);

    void StartClearBackupFolderTimer();
    string CurrentBackupFolderPath { get; }
}
