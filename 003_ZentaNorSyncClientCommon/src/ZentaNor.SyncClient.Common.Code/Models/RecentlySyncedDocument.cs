/*
 * Entity for a document or folder recently synced for a user. Its values are copied from a
 * SyncItem when it is created. The composite key is EnvelopeId then UserId, and Equals and
 * GetHashCode use that same pair, so in-memory sets and the table agree on what counts as a
 * duplicate. Status starts as Synced, and the event time is stamped at creation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.DAL.Models
{
    public class RecentlySyncedDocument
    {
        /// <summary>
        /// Parameterless constructor for Entity Framework to build entities from rows.
        /// </summary>
        public RecentlySyncedDocument()
        {
            
        }

        /// <summary>
        /// Copies the item's values and computes IsEmail from the document's NdName through the
        /// helper, so that helper must not be null.
        /// </summary>
        public RecentlySyncedDocument(
            SyncItem documentSyncItem,
            IEnvironmentHelper environmentHelper)
        {
            EnvelopeId = documentSyncItem.EnvelopeId;
            UserId = documentSyncItem.UserId;
            Identifier = documentSyncItem.Identifier;
            LocalName = documentSyncItem.LocalName;
            NdName = documentSyncItem.NdName;
            ParentContainerEnvelopeId = documentSyncItem.ParentContainerEnvelopeId;
            IsLinked = documentSyncItem.IsLinked;
            LastModifiedUtcTicks = documentSyncItem.LastModifiedUtcTicks;
            LastUpdatedUtcTicks = documentSyncItem.LastUpdatedUtcTicks;
            IsEmail = environmentHelper.IsEmail(NdName);
            ModificationSource = documentSyncItem.ModificationSource;
            Status = RecentlySyncedDocumentStatus.Synced;
            
            // Stores the current clock ticks, labeled Utc, as the event time.
            var currentDateTime = DateTime.Now;
            currentDateTime = new DateTime(currentDateTime.Ticks, DateTimeKind.Utc);
            LastEventDateUtcTicks = currentDateTime.Ticks;
            IsFolder = documentSyncItem.IsContainer;
        }

        #region EF properties

        /// <summary>
        /// Key order 0 makes EnvelopeId the first column of the composite key, followed by UserId.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public string EnvelopeId { get; set; }

        [Key]
        [Column(Order = 1)]
        public string UserId { get; set; }

        [StringLength(14)]
        public string Identifier { get; set; }

        public string LocalName { get; set; }

        public string NdName { get; set; }

        public string ParentContainerEnvelopeId { get; set; }

        public bool IsLinked { get; set; }

        public long LastModifiedUtcTicks { get; set; }

        public long LastUpdatedUtcTicks { get; set; }

        public RecentlySyncedDocumentStatus Status { get; set; }

        public ModificationSourceEntity ModificationSource { get; set; }

        public bool IsEmail { get; set; }

        public bool IsFolder { get; set; }

        public long LastEventDateUtcTicks { get; set; }

        #endregion

        #region Equality

        /// <summary>
        /// Returns false for null or any other type; otherwise equal when both UserId and
        /// EnvelopeId match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            var documentToCompare = obj as RecentlySyncedDocument;
            if (documentToCompare == null)
            {
                return false;
            }

            return UserId == documentToCompare.UserId &&
                   EnvelopeId == documentToCompare.EnvelopeId;
        }

        public override int GetHashCode()
        {
            // Null parts hash as empty strings, so a document with both parts null still hashes
            // without throwing.
            return (UserId ?? String.Empty).GetHashCode() ^
                   (EnvelopeId ?? String.Empty).GetHashCode();
        }

        #endregion
    }
}
