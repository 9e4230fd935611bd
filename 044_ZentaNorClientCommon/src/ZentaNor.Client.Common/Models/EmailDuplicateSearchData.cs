/*
 * Serializable email fields used to look for duplicates: sender, recipients, subject, email id,
 * optional modified time and profile attributes, each under its property name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class EmailDuplicateSearchData
    {
        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string ToRecipients { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string EmailId { get; set; }

        [DataMember]
        public DateTime? Modified { get; set; }

        [DataMember]
        public List<ProfileAttribute> ProfileAttributes { get; set; }
    }
}
