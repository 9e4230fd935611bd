/*
 * Creates a new local document by downloading its content from the server and copying it into the
 * target folder. Initialize stores the change command and the folder and resolves the local
 * file-system name. CreateDocument downloads by the command's ItemId into a temporary file. Then,
 * while holding the parent container lock, it picks a unique path and copies the file there
 * without overwriting. A failed download is logged with the item id and rethrown to the caller.
 */
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument
{
    public class DownloadDocumentFromWebCreationStrategy : IDocumentCreationStrategy
    {
        private readonly INdSyncClient ndSyncClient;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IPathHelper pathHelper;
        private readonly IActionLogger actionLogger;

        private ChangeCommand newDocumentChangeCommand;
        private string documentFolderFullPath;
        private string documentInitialLocalName;

        public DownloadDocumentFromWebCreationStrategy(INdSyncClient ndSyncClient, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, IPathHelper pathHelper, IActionLogger actionLogger)
        {
            this.ndSyncClient = ndSyncClient;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.pathHelper = pathHelper;
            this.actionLogger = actionLogger;
        }

        public DownloadDocumentFromWebCreationStrategy Initialize(ChangeCommand newDocumentChangeCommand, string documentFolderFullPath, string documentLocalName)
        {
            this.newDocumentChangeCommand = newDocumentChangeCommand;
            this.documentFolderFullPath = documentFolderFullPath;
            documentInitialLocalName = pathHelper.GetFileSystemName(documentLocalName, documentFolderFullPath);

            return this;
        }

        public string CreateDocument(object parentContainerLock)
        {
            ITempFile tempFile;

            try
            {
                // The download runs outside the lock, so a slow transfer does not block other
                // creations in the same parent container.
                var operationResult = ndSyncClient.DownloadDocument(newDocumentChangeCommand.ItemId).ToResultOrException();
                tempFile = operationResult;
            }
            catch
            {
                actionLogger.Log(string.Format(ActionTextHelper.FailedToDownloadDocumentContentMessageFormat, newDocumentChangeCommand.ItemId));
                // A bare throw keeps the original exception and stack trace after the item id has
                // been logged.
                throw;
            }

            // The temporary file is disposed when this block ends, including when the copy throws.
            using (tempFile)
            {
                // The unique-path lookup and the copy happen under one lock, so no other creation
                // can take the same path in between. Because overwrite is false, an existing file
                // at the chosen path is never replaced.
                lock (parentContainerLock)
                {
                    var documentFullPath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(documentFolderFullPath, documentInitialLocalName);
                    ndSyncFileSystemOperationHelper.CopyFile(tempFile.FullPath, documentFullPath, overwrite: false);

                    return documentFullPath;
                }
            }
        }
    }
}
