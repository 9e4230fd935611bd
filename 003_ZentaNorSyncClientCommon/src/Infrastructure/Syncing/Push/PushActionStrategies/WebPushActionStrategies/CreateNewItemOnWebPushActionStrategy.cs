/*
 * Base class for push strategies that create a new item on the server. It provides three
 * alternate-stream helpers and two SyncItem helpers. The stream helpers tag an item with a random
 * GUID under one stream name, find the item again by that tag inside its previous parent
 * directory, and delete the tag. The SyncItem helpers save the outcome either as a synchronized
 * item built from the server's document information or as a not-synchronized local item. Every
 * derived strategy starts with ShouldItemOverlayIconBeUpdated set to true.
 */
using System;
using System.IO;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
    public abstract class CreateNewItemOnWebPushActionStrategy<T>
        : WebPushActionStrategy<T>
        where T : OperationResult
    {
        /// <summary>
        /// Create, lookup and delete all use this stream name, so they have to agree on it.
        /// </summary>
        private const string TemporaryAlternateStreamName = "temp";
        private readonly IAlternateDataStreamManager alternateDataStreamManager;

        protected IFileInfoHelper FileInfoHelper { get; }

        protected CreateNewItemOnWebPushActionStrategy(IAlternateDataStreamManager alternateDataStreamManager, IFileInfoHelper fileInfoHelper)
        {
            this.alternateDataStreamManager = alternateDataStreamManager;

            FileInfoHelper = fileInfoHelper;
            ShouldItemOverlayIconBeUpdated = true;
        }

        public abstract SyncItem CreatedSyncItem { get; }

        #region AlternateStream Helpers

        /// <summary>
        /// A new GUID is made on every call, so two items tagged at the same time carry different
        /// values.
        /// </summary>
        protected string CreateTemporaryAlternateStream(string itemFullPath)
        {
            var alternateStreamValue = Guid.NewGuid().ToString();

            alternateDataStreamManager.CreateAltStream(itemFullPath, TemporaryAlternateStreamName, alternateStreamValue);

            return alternateStreamValue;
        }

        /// <summary>
        /// Checks the old path first. If the tag is not there, it searches only the old parent
        /// directory, so this finds a renamed item but not one moved to a different directory.
        /// </summary>
        protected string GetItemActualFullPath(string itemPreviousFullPath, string alternateStreamValue)
        {
            if (alternateDataStreamManager.DoesItemWithSpecifiedAlternateStreamExist(itemPreviousFullPath, TemporaryAlternateStreamName, alternateStreamValue))
            {
                return itemPreviousFullPath;
            }

            var folderPath = Path.GetDirectoryName(itemPreviousFullPath);

            return alternateDataStreamManager.FindItemByAlternateStreamValue(folderPath, TemporaryAlternateStreamName, alternateStreamValue);
        }

        /// <summary>
        /// Resolves the current path before deleting, so the tag is removed from the item even if
        /// it was renamed since the last lookup.
        /// </summary>
        protected void DeleteTemporaryAlternateStream(string itemFullPath, string alternateStreamValue)
        {
            itemFullPath = GetItemActualFullPath(itemFullPath, alternateStreamValue);

            alternateDataStreamManager.DeleteAltStream(itemFullPath, TemporaryAlternateStreamName);
        }

        #endregion

        #region SyncItem create helpers

        /// <summary>
        /// LocalPath is the parent's RelativePath and both names are the file name of the given
        /// path. The creation and last-write times are read from the file system when this method
        /// is called, so the item must still exist at that path.
        /// </summary>
        protected SyncItem SaveSyncrhonizedItem(NdDocumentInformation ndDocumentInformation, string itemFullPath, SyncItem parentContainerSyncItem, INdSyncStorage ndSyncStorage,
            bool isContainer)
        {
            var itemName = Path.GetFileName(itemFullPath);

            var syncItem = new SyncItem
            {
                UserId = parentContainerSyncItem.UserId,
                EnvelopeId = ndDocumentInformation.DocInfo.Envelope.TrimEnvelopeId(),
                Identifier = ndDocumentInformation.DocInfo.Id,
                LocalName = itemName,
                NdName = itemName,
                LocalPath = parentContainerSyncItem.RelativePath,
                ParentContainerEnvelopeId = parentContainerSyncItem.EnvelopeId,
                IsContainer = isContainer,
                IsSynchronized = true,
                IsLinked = true,
                CreationDateUtc = FileInfoHelper.GetCreationTimeUtc(itemFullPath),
                LastModifiedDateUtc = FileInfoHelper.GetLastWriteTimeUtc(itemFullPath),
                SyncMod = ndDocumentInformation.DocInfo.SyncMod
            };

            ndSyncStorage.SyncItems.Add(syncItem);

            return syncItem;
        }

        protected SyncItem SaveLocalNotSyncedItem(string itemFullPath, SyncItem parentContainerSyncItem, INdSyncStorage ndSyncStorage, bool isContainer)
        {
            // Example: a parent with RelativePath "Docs" and the item "C:\Sync\Docs\New" give
            // "Docs\New" as the path of the stored item.
            var itemRelativePath = Path.Combine(parentContainerSyncItem.RelativePath, Path.GetFileName(itemFullPath));

            var createdSyncItem = ndSyncStorage.SyncItems.SaveNotSynchronizedItem(itemRelativePath, parentContainerSyncItem.EnvelopeId,
                FileInfoHelper.GetCreationTimeUtc(itemFullPath), FileInfoHelper.GetLastWriteTimeUtc(itemFullPath), parentContainerSyncItem.UserId, isContainer);

            return createdSyncItem;
        }

        protected void StoreItemIdOnFileSystem(string itemFullPath, string itemId)
        {
            // The "EnvId" stream holds the item's envelope id on disk, alongside the temporary
            // stream.
            alternateDataStreamManager.CreateAltStream(itemFullPath, "EnvId", itemId);
        }

        #endregion
    }
}
