/*
 * Manages the local "Quarantined Items" folder under the sync root and the container record that
 * links it. CreateQuarantineFolder builds a fixed folder-type container for the user, creates the
 * folder through the file system helper if it is missing, and then adds the record to the caller's
 * storage and saves it. CheckIfFolderExists checks only the directory on disk.
 */
using System.IO;
using JetBrains.Annotations;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;


namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class QuarantineFolderManager : IQuarantineFolderManager
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        public QuarantineFolderManager(
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            // The full path is fixed at construction from the root folder path the helper reports
            // at that moment.
            QuarantineFolderFullPath = Path.Combine(this.pathHelper.NdSyncRootFolderPath, "Quarantined Items");
        }

        public string QuarantineFolderFullPath { get; }

        public void CreateQuarantineFolder([NotNull] string userId, [NotNull] INdSyncStorage ndSyncStorage)
        {
            // The container is added and saved on every call, whether or not the folder already
            // existed on disk.
            var folderContainer = this.CreateQuarantineFolderContainer(userId);
            this.ndSyncFileSystemOperationHelper.CreateNdContainerFolderIfNotExists(this.QuarantineFolderFullPath, folderContainer, null);
            ndSyncStorage.NdContainers.Add(folderContainer);
            ndSyncStorage.SaveChanges();
        }

        public bool CheckIfFolderExists()
        {
            return pathHelper.DirectoryExists(QuarantineFolderFullPath);
        }

        /// <summary>
        /// Every name and path field holds the same relative folder name, matching the folder
        /// created under the sync root, and the envelope id is a constant.
        /// </summary>
        private NdContainer CreateQuarantineFolderContainer(string userId) => new NdContainer
        {
            UserId = userId,
            EnvelopeId = "QuarantineFolder",
            NdName = "Quarantined Items",
            LocalName = "Quarantined Items",
            ContainerLocalPath = "Quarantined Items",
            ContainerNdPath = "Quarantined Items",
            ContainerType = NdSyncContainerType.Folder,
            IsLinked = true
        };
    }
}
