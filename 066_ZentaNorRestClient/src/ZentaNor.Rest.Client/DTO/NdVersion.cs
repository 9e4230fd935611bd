using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    /// One document version.
    /// </summary>
    [DataContract]
    public class NdVersion
    {
        [DataMember(Name = "created")]
        public DateTime Created { get; set; }

        [DataMember(Name = "createdBy")]
        public string CreatedBy { get; set; }

        [DataMember(Name = "createdByGuid")]
        public string CreatedByGuid { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "extension")]
        public string Extension { get; set; }

        [DataMember(Name = "locked")]
        public bool IsLocked { get; set; }

        [DataMember(Name = "modified")]
        public DateTime Modified { get; set; }

        [DataMember(Name = "modifiedBy")]
        public string ModifiedBy { get; set; }

        [DataMember(Name = "modifiedByGuid")]
        public string ModifiedByGuid { get; set; }

        /// <summary>
        /// Revision number within the document, used with FlexStoreId when that is present.
        /// </summary>
        [DataMember(Name = "number")]
        public int Number { get; set; }

        [DataMember(Name = "verName")]
        public string VersionName { get; set; }

        [DataMember(Name = "versionLabel")]
        public string VersionLabel { get; set; }

        [DataMember(Name = "official")]
        public bool IsOfficial { get; set; }

        /// <summary>
        /// When populated this value is the envelope ID while the number represents the revision number
        /// <remarks>This character is back end data and not intuitive and its only purpose is to allow manipulation of the flex revision items through the download and upload version API
        /// this Property should not be assume to be present</remarks>
        /// </summary>
        [DataMember]
        public string FlexStoreId { get; set; }
    }
}
