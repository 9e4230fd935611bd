/*
 * Sync entry that adds a document modification number to the fields inherited from NdStorageEntry.
 * Two entries are equal only when the numbers match and the base equality also holds.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdDocumentSyncItem : NdStorageEntry, IEquatable<NdDocumentSyncItem>
    {
        [DataMember(Name = "docModNum")]
        public long DocModNum { get; set; }

        /// <summary>
        /// An object of another type becomes null through as, so it compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var syncItem = obj as NdDocumentSyncItem;

            return Equals(syncItem);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from 17*23, folds in the DocModNum hash, multiplies by 23 and adds the
                // base hash; unchecked lets overflow wrap.
                return (17 * 23 + DocModNum.GetHashCode()) * 23 + base.GetHashCode();
            }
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
