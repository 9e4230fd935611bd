/*
 * Holds a document's standard attributes: name, extension, creator and modifier with their GUIDs
 * and dates, ids, url, version counts, check-out state and sync counters. DocumentType is computed
 * from Extension through NdDocumentTypeHelper and is never serialized. Equals compares a chosen
 * subset by value, and NdDocumentInformation relies on it.
 */
using System;
using System.Runtime.Serialization;

using ZentaNor.Rest.Client.Enums;
using NdDocumentType = ZentaNor.Rest.Contracts.Enums.V1.NdDocumentType;
using ZentaNor.Rest.Client.Helpers;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdDocumentStat : IEquatable<NdDocumentStat>
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "extension")]
        public string Extension { get; set; }

        [DataMember(Name = "createdBy")]
        public string CreatedBy { get; set; }

        [DataMember(Name = "createdByGuid")]
        public string CreatedByGuid { get; set; }

        [DataMember(Name = "created")]
        public DateTime CreatedDate { get; set; }

        [DataMember(Name = "modifiedBy")]
        public string ModifiedBy { get; set; }

        [DataMember(Name = "modifiedByGuid")]
        public string ModifiedByGuid { get; set; }

        [DataMember(Name = "modified")]
        public DateTime ModifiedDate { get; set; }

        [DataMember(Name = "deleted")]
        public bool Deleted { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The envId key maps to Envelope.
        /// </summary>
        [DataMember(Name = "envId")]
        public string Envelope { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "versions")]
        public int Versions { get; set; }

        [DataMember(Name = "officialVer")]
        public int OfficialVersion { get; set; }

        /// <summary>
        /// Nullable, so an absent newVer stays null instead of 0.
        /// </summary>
        [DataMember(Name = "newVer")]
        public int? NewVersion { get; set; }

        [DataMember(Name = "checkedOut")]
        public NdCheckedOutInfo CheckedOutInfo { get; set; }

        /// <summary>
        /// When syncMod or docModNum is missing from the payload, the value stays 0, so 0 can't be
        /// told apart from absence.
        /// </summary>
        [DataMember(Name = "syncMod", IsRequired = false)]
        public long SyncMod { get; set; }

        [DataMember(Name = "docModNum", IsRequired = false)]
        public long DocModNum { get; set; }

        /// <summary>
        /// Gets the size of the document in bytes, this only populated if the repsone has the fulldetails=true as part of the query string
        /// so this is not always populated
        /// </summary>
        [DataMember(Name = "size", IsRequired = false)]
        public long Size { get; set; }

        /// <summary>
        /// Derived from Extension each time it is read, so changing Extension changes the result.
        /// </summary>
        [IgnoreDataMember]
        public NdDocumentType DocumentType => NdDocumentTypeHelper.GetDocumentType(Extension);

        public bool Equals(NdDocumentStat other)
        {
            if (other == null)
            {
                return false;
            }

            // CreatedByGuid, ModifiedByGuid, CheckedOutInfo, DocModNum and Size take no part, so
            // documents differing only there compare equal. DocumentType follows from Extension,
            // which is already compared. Dates compare by ticks and NewVersion by lifted equality,
            // so null equals null.
            return Name == other.Name
                   && Deleted == other.Deleted
                   && Extension == other.Extension
                   && CreatedBy == other.CreatedBy
                   && CreatedDate.Equals(other.CreatedDate)
                   && ModifiedBy == other.ModifiedBy
                   && ModifiedDate.Equals(other.ModifiedDate)
                   && Id == other.Id
                   && Envelope == other.Envelope
                   && Url == other.Url
                   && Versions == other.Versions
                   && OfficialVersion == other.OfficialVersion
                   && NewVersion == other.NewVersion
                   && SyncMod == other.SyncMod
                   && DocumentType == other.DocumentType;
        }
    }
}
