/*
 * Data contract reporting whether a duplicate was found and whether it conflicts, with the
 * duplicate's identifier, link, file date and user name.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DuplicationSearchResult
    {
        [DataMember]
        public bool HasDuplicate { get; set; }

        [DataMember]
        public bool ConflictsWithDuplicate { get; set; }

        [DataMember]
        public string DuplicateIdentifier { get; set; }

        [DataMember]
        public string DuplicateLink { get; set; }

        [DataMember]
        public DateTime FileDate { get; set; }

        [DataMember]
        public string UserName { get; set; }

    }
}
