/*
 * Holds the locally tracked state of one echoed document file: the server document data in a
 * nested NdDocumentEchoInfo, plus local bookkeeping such as file names, write ticks, state and
 * stamp location. The DocumentInfo constructor copies server fields and resets the local state. It
 * leaves LocalFileName, UserId, Accessed, the write ticks and BackupFileName for the caller to
 * fill. Clone gives an independent copy with its own nested data, and ToString renders a
 * null-tolerant one-line summary for tracing.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Rest.Client.DTO;
using static ZentaNor.Client.Common.Contracts.StringExtensions;

namespace ZentaNor.Client.Common.Models
{   
    [DataContract]
    public class DocumentEchoInfo : ICloneable
    {
        public DocumentEchoInfo()
        {
        }

        /// <summary>
        /// A null documentInfo leaves every property at its default, including a null
        /// NdDocumentEchoInfo, so readers must not assume the nested data exists.
        /// </summary>
        public DocumentEchoInfo(DocumentInfo documentInfo)
        {
            if(documentInfo == null)
                return;

            // The nested data gets Identifier, FileName, Cabinet and ProfileAttributes only, so
            // its Id and CreatedBy stay null even though the outer Id and CreatedBy are set below.
            // Each attribute is converted through FromProfileAttribute into a new list, with null
            // passed as the fallback for a missing source list.
            NdDocumentEchoInfo = new NdDocumentEchoInfo
            {
                Identifier = documentInfo.Identifier,
                FileName = documentInfo.FileName,
                Cabinet = documentInfo.CabinetId,
                ProfileAttributes = documentInfo.ProfileAttributes
                                        .NullCheck(attrs => attrs.Select(x => x.FromProfileAttribute()).ToList(), null)
            };
            Id = documentInfo.Id;
            Version = documentInfo.Version;
            // With no server timestamp, Modified becomes the local time at which this object was
            // built.
            Modified = documentInfo.LastModified ?? DateTime.Now;
            CreatedBy = documentInfo.CreatedBy;
            State = EchoingFileState.None;
            ConflictedStampLocation = StampLocation.None;
            // These are nullable here but assigned from non-nullable DocumentInfo flags, so they
            // are set whenever documentInfo is non-null; only the other paths leave them null.
            IsOfficialVersion = documentInfo.IsOfficialVersion;
            IsEcho = documentInfo.IsEcho;
        }

        /// <summary>
        /// Copies each property by hand, so a property added to the class must be added here too or
        /// clones will lose it.
        /// </summary>
        public DocumentEchoInfo Clone()
        {
            var result = new DocumentEchoInfo
            {
                LocalFileName = LocalFileName,
                Id = Id,
                UserId = UserId,
                Modified = Modified,
                Version = Version,
                State = State,
                Accessed = Accessed,
                ConflictedStampLocation = ConflictedStampLocation,
                CreatedBy = CreatedBy,
                WriteTicks = WriteTicks,
                BackupWriteTicks = BackupWriteTicks,
                BackupFileName = BackupFileName,
                IsOfficialVersion = IsOfficialVersion,
                IsEcho = IsEcho
            };

            if (NdDocumentEchoInfo != null)
            {
                // The nested object is cloned rather than shared, so changing the clone's document
                // data or attribute list leaves this instance untouched; the attribute objects
                // inside the list are still shared.
                result.NdDocumentEchoInfo = NdDocumentEchoInfo.Clone();
            }

            return result;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Local file name
        /// </summary>
        [DataMember]
        public string LocalFileName { get; set; }

        /// <summary>
        /// Document identifier
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// User ID
        /// </summary>
        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Document data
        /// </summary>
        [DataMember]
        public NdDocumentEchoInfo NdDocumentEchoInfo { get; set; }

        /// <summary>
        /// Modified date and time for document / last save date and time
        /// </summary>
        [DataMember]
        public DateTime Modified { get; set; }

        /// <summary>
        /// Version document
        /// </summary>
        [DataMember]
        public int Version { get; set; }

        /// <summary>
        /// Last local file operation
        /// </summary>
        [DataMember]
        public EchoingFileState State { get; set; }

        [DataMember]
        public DateTime Accessed { get; set; }

        /// <summary>
        /// Document stamp position
        /// </summary>
        [DataMember]
        public StampLocation ConflictedStampLocation { get; set; }

        /// <summary>
        /// Document creator
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Ticks when document was stored
        /// </summary>
        [DataMember]
        public long WriteTicks { get; set; }

        /// <summary>
        /// Ticks when document was stored conflict or else other document
        /// </summary>
        [DataMember]
        public long BackupWriteTicks { get; set; }

        [DataMember]
        public string BackupFileName { get; set; }

        [DataMember]
        public bool? IsOfficialVersion { get; set; }

        [DataMember]
        public bool? IsEcho { get; set; }

        /// <summary>
        /// Nested values go through NullCheck with explicit fallbacks: ProfAttrCount shows 0 when
        /// NdDocumentEchoInfo is null and -1 when it exists but its ProfileAttributes is null.
        /// </summary>
        public override string ToString()
        {
            return
                $"LocalFileName:'{LocalFileName}' Ver:{Version} Id:{NdDocumentEchoInfo.NullCheck(i => i.Identifier, (string) null).ToStringOrNull()}[{Id.ToStringOrNull()}]" +
                $" UserId:'{UserId.ToStringOrNull()}' Cab:{NdDocumentEchoInfo.NullCheck(i => i.Cabinet, (string) null).ToStringOrNull()}" +
                $" LastMod:{Modified} CreatedBy:{CreatedBy.ToStringOrNull()} ProfAttrCount:{NdDocumentEchoInfo.NullCheck(i => i.ProfileAttributes.NullCheck(a => a.Count, -1), 0)}" +
                $" ConflStampLoc:{ConflictedStampLocation}  IsEcho:{IsEcho.ToStringOrNull()}";
        }
    }
}
