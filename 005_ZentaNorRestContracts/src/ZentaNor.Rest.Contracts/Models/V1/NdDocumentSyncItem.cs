/*
 * Sync entry that extends NdStorageEntry with a document modification number. That number is
 * folded into equality and hashing on top of the base class's own.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdDocumentSyncItem : NdStorageEntry, IEquatable<NdDocumentSyncItem>
    {
        [DataMember(Name = "docModNum")]
        public long DocModNum { get; set; }

        public override bool Equals(Object obj)
        {
            // A null or differently typed object becomes null here and so compares unequal.
            var other = obj as NdDocumentSyncItem;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            // Mixes DocModNum and the base hash with 23 as multiplier, so items that differ only
            // in DocModNum usually hash apart.
            return ((17 * 23) + DocModNum.GetHashCode()) * 23 + base.GetHashCode();
        }

        public bool Equals(NdDocumentSyncItem other)
        {
            if (other == null)
            {
                return false;
            }
            return DocModNum == other.DocModNum && base.Equals(other);
        }
    }
}
