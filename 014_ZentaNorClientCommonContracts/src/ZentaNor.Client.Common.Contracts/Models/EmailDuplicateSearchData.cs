namespace ZentaNor.Client.Common.Contracts.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains information Needed for Email Duplicate Search.
    /// </summary>
    [DataContract]
    public class EmailDuplicateSearchData
    {
        /// <summary>
        /// Gets or sets From.
        /// </summary>
        [DataMember]
        public string From { get; set; }

        /// <summary>
        /// Gets or sets ToRecipients.
        /// </summary>
        [DataMember]
        public string ToRecipients { get; set; }
        
        /// <summary>
        /// Gets or sets Subject.
        /// </summary>
        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets EmailId.
        /// </summary>
        [DataMember]
        public string EmailId { get; set; }

        /// <summary>
        /// Gets or sets Modified.
        /// </summary>
        [DataMember]
        public DateTime? Modified { get; set; }

        /// <summary>
        /// Gets or sets custom profile attributes values 
        /// needed for duplicate search features.
        /// </summary>
        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }

        /// <summary>
        /// Gets or sets extension.
        /// </summary>
        [DataMember]
        public string Extension { get; set; }
    }
}
