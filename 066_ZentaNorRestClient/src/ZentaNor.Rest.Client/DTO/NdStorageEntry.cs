/*
 * Identifies a stored item by envelope id and type string, derives its document type from Type,
 * and gives value equality consistent with its hash code.
 */
using System;
using System.Runtime.Serialization;

using ZentaNor.Rest.Client.Enums;
using NdDocumentType = ZentaNor.Rest.Contracts.Enums.V1.NdDocumentType;
using ZentaNor.Rest.Client.Helpers;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    /// KnownType lets the serializer accept NdDocumentSyncItem wherever NdStorageEntry is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(NdDocumentSyncItem))]
    public class NdStorageEntry : IEquatable<NdStorageEntry>
    {
        [DataMember(Name = "envId")]
        public string EnvId { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [IgnoreDataMember]
        public NdDocumentType DocumentType => NdDocumentTypeHelper.GetDocumentType(Type);

        public override bool Equals(object obj)
        {
            // Any object that isn't an NdStorageEntry becomes null and so compares unequal.
            var storageEntry = obj as NdStorageEntry;
            return Equals(storageEntry);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // Null and empty strings are skipped alike, leaving the hash at 17 when both are null
            // or empty.
            if (!string.IsNullOrEmpty(Type))
            {
                hash = (hash * 23) + Type.GetHashCode();
            }

            if (!string.IsNullOrEmpty(EnvId))
            {
                hash = (hash * 23) + EnvId.GetHashCode();
            }

            return hash;
        }

        public bool Equals(NdStorageEntry other)
        {
            if (other == null)
            {
                return false;
            }

            // Both strings compare ordinally, and subclasses are compared on these two members
            // only.
            return string.Equals(EnvId, other.EnvId) && string.Equals(Type, other.Type);
        }

    }
}
