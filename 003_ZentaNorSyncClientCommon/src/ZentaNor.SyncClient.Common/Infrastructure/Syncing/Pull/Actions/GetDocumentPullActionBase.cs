/*
 * Base for pull actions that bring a document down to disk. Callers run Initialize with the change
 * command and a container lock provider. The sealed execute step then calls the subclass's
 * DownloadDocument with that provider. It records the returned item with the recently-synced
 * adapter only when the action was neither skipped nor failed. A disk-full exception is turned
 * into a DiskIsFullMessage on the global event stream before it is rethrown. The two date helpers
 * let subclasses copy the command's timestamps onto the written file.
 */
using System;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Providers.ContainersLocks;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;
using IFileInfoHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IFileInfoHelper;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions
{
    public abstract class GetDocumentPullActionBase : DocumentPullActionBase
    {
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IEventStream globalEvents;
        private readonly IFileInfoHelper fileInfoHelper;
        /// <summary>
        /// Not readonly because Initialize sets it after construction; it stays null if Initialize
        /// is never called.
        /// </summary>
        private IContainerLockProvider containerLockProvider;

        protected abstract SyncItem DownloadDocument(IContainerLockProvider containerLockProvider, INdSyncStorage ndSyncStorage);

        protected GetDocumentPullActionBase(IUnityContainer unityContainer, 
            IActionLogger actionLogger, 
            IExceptionLogger exceptionLogger,
            IEnvironmentHelper environmentHelper,
            IEventStream globalEvents, 
            IFileInfoHelper fileInfoHelper,
            IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter) : 
            base(unityContainer, actionLogger, exceptionLogger)
        {
            this.environmentHelper = environmentHelper;
            this.globalEvents = globalEvents;
            this.fileInfoHelper = fileInfoHelper;
            this.RecentlySyncedDocumentsAdapter = recentlySyncedDocumentsAdapter;
        }

        protected IRecentlySyncedDocumentsAdapter RecentlySyncedDocumentsAdapter { get; }

        /// <summary>
        /// Must run before execution so that DownloadDocument receives a lock provider; it returns
        /// this so the call can be chained.
        /// </summary>
        public GetDocumentPullActionBase Initialize(ChangeCommand changeCommand, IContainerLockProvider containerLockProvider)
        {
            base.Initialize(changeCommand);
            this.containerLockProvider = containerLockProvider;
            return this;
        }

        protected sealed override void ExecutePullAction(INdSyncStorage ndSyncStorage)
        {
            try
            {
                var syncedItem = this.DownloadDocument(containerLockProvider, ndSyncStorage);

                // DownloadDocument can leave the action skipped or failed, and in that case the
                // returned item is not recorded.
                if (!this.IsSkipped && !this.FailedToExecute)
                {
                    RecentlySyncedDocumentsAdapter.SyncDocument(syncedItem);
                }
            }
            catch (Exception ex) when (environmentHelper.IsDiskFullException(ex))
            {
                globalEvents.Push(new DiskIsFullMessage());
                // A bare throw keeps the original stack trace; other exceptions pass through
                // without any message being pushed.
                throw;
            }
        }

        /// <summary>
        /// A command with no modified date leaves the file's last write time as the file system set
        /// it.
        /// </summary>
        protected void SetFileModifiedDate(string fileFullPath, ChangeCommand ndCommand)
        {
            var modifiedDate = ndCommand.ItemModifiedDate;
            if (modifiedDate.HasValue)
            {
                this.fileInfoHelper.SetLastWriteTimeUtc(fileFullPath, modifiedDate.Value);
            }
        }

        protected void SetFileCreatedDate(string fileFullPath, ChangeCommand ndCommand)
        {
            var createdDate = ndCommand.ItemCreatedDate;
            if (createdDate.HasValue)
            {
                this.fileInfoHelper.SetCreationTimeUtc(fileFullPath, createdDate.Value);
            }
        }
    }
}
