/*
 * Joins a server document record with the local sync record, which may be absent. Name, id, dates
 * and type always come from the server record. The local fields give null, or false, when there is
 * no sync record.
 */
using System;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Infrastructure
{
    /// <summary>
    /// An item of the server lists shown in the activity window (home page, recent documents), with its local
    /// synchronization record when ndSync has one.
    /// </summary>
    public class NdItem
    {
        private readonly NdDocumentStat ndDocumentInfo;
        private readonly SyncItem syncItem;
        private readonly IPathHelper pathHelper;

        public NdItem(NdDocumentStat ndDocumentInfo, SyncItem syncItem, IPathHelper pathHelper)
        {
            this.ndDocumentInfo = ndDocumentInfo;
            this.syncItem = syncItem;
            this.pathHelper = pathHelper;
        }

        public string Name => ndDocumentInfo.Name;

        public string Extension => ndDocumentInfo.Extension;

        public string EnvelopeId => ndDocumentInfo.Envelope;

        public string Identifier => ndDocumentInfo.Id;

        public DateTime LastModifiedDate => ndDocumentInfo.ModifiedDate;

        /// <summary>
        /// Only the File document type counts as a document.
        /// </summary>
        public bool IsDocument => ndDocumentInfo.DocumentType == NdDocumentType.File;

        /// <summary>
        /// False when there is no local record.
        /// </summary>
        public bool IsSynchronized => syncItem != null && syncItem.IsSynchronized;

        public string UserId => syncItem?.UserId;

        public string ParentContainerEnvelopeId => syncItem?.ParentContainerEnvelopeId;

        /// <summary>
        /// Resolved through the path helper on each read, not stored.
        /// </summary>
        public string PathToDocument => syncItem == null ? null : pathHelper.GetFileSystemFullPath(syncItem.RelativePath);
    }
}
